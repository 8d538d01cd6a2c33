/*
 * Matches when the dialog event concerns the NPC whose data equals DataU and its phase, begin or
 * end, equals Type.
 */
using FullInspector;
using System;

[TaggedProperty("-> Npc")]
public class TalkNpcCondition : QuestCondition
{
    public enum TalkType { BeginDialog, EndDialog }
    public readonly TalkType Type;
    public readonly NPCData DataU;
    public bool CheckCondition(Npc npc, TalkType type)
    {
        return DataU.Equals(npc.Data) && Type == type;
    }

}
