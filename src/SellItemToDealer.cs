/*
 * Matches a sold item when its asset name equals Item's name.
 */
using FullInspector;
using System;

[TaggedProperty("-> Stats")]
public class SellItemToDealer : QuestCondition
{
    public readonly InventoryItemBase Item;
    public bool CheckCondition(InventoryItemBase item)
    {
        return Item.name.Equals(item.name);
    }
}
