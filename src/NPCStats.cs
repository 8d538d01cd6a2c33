/// <summary>
/// Holds an npc's mood, patriotism and loyalty as plain floats.
/// </summary>
public class NPCStats
{
    public float Mood;
    public float Patriotism;
    public float Loyalty;
}
