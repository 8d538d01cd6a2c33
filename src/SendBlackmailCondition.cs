/*
 * Matches blackmail sent to any NPC when NpcDataU is unset, otherwise only to the NPC with that
 * data.
 */
using FullInspector;
using System;

[TaggedProperty("-> Npc")]
public class SendBlackmailCondition : QuestCondition
{
    public readonly NPCData NpcDataU;
    public bool CheckCondition(Npc npc)
    {
        return NpcDataU == null || NpcDataU.Equals(npc.Data);
    }
}
