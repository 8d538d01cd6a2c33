/*
 * Counts characteristic reports for an optional NPC and interest. OnActivated sets m_Count to
 * Count, and each matching call adds _count, so it only moves toward zero for negative values. For
 * example, with Count 3 and calls passing -1, the text shows 1, 2, then 3, and the third call
 * returns true. m_Count is saved after the base data.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using System.Linq;

[TaggedProperty("-> Npc")]
public class SendCharacteristicCondition : QuestCondition
{
    public readonly int Count = 1;
    public readonly NPCData NpcDataU;
    public readonly NPCInterest InterestU;
    private int m_Count;
    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    public bool CheckCondition(Npc npc, string[] ids, int _count)
    {
        if (NpcDataU == null || NpcDataU.Equals(npc.Data))
        {
            if (InterestU == null || ids.Contains(InterestU.name))
            {
                m_Count += _count;
                DescriptionChanged();
                return m_Count <= 0;
            }
        }

        return false;
    }

    protected override string DescriptionUpdater(string _description)
    {
        return string.Format(_description, (Count - m_Count).ToString());
    }
    public override void OnSave(Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}
