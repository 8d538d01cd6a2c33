/*
 * Counts items taken, for a given item or, when ItemU is unset, for any item. OnActivated sets
 * m_Count to Count, and each matching call adds _count. The call returns true once m_Count is zero
 * or below, so Count 2 with two calls passing -1 finishes on the second. The description shows the
 * progress as Count minus m_Count.
 */
using FullInspector;
using System;

[TaggedProperty("-> Inventory")]
public class TakeObjectCondition : QuestCondition
{
    public readonly InventoryItemBase ItemU;
    public readonly int Count = 1;
    private int m_Count;

    public bool CheckCondition(InventoryItemBase item, int _count)
    {
        if (ItemU == null || ItemU.name.Equals(item.name))
        {
            m_Count += _count;
            DescriptionChanged();
            return m_Count <= 0;
        }
        return false;
    }

    public override void OnActivated()
    {
        m_Count = Count;
        DescriptionChanged();
    }

    protected override string DescriptionUpdater(string description)
    {
        return string.Format(description, (Count - m_Count).ToString());
    }
    public override void OnSave(System.Collections.Generic.Queue<object> data)
    {
        base.OnSave(data);
        data.Enqueue(m_Count);
    }

    public override void OnLoad(System.Collections.Generic.Queue<object> data)
    {
        base.OnLoad(data);
        m_Count = (int)data.Dequeue();
    }
}
