/// <summary>
/// Pairs an NPC type id with NPC stats for an action's Modifiers list.
/// </summary>
public class NPCActionModifier {
	public NPCType.NPCTypes Id;
	public NPCStats Stats;
}
