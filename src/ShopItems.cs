/*
 * Balance data listing the inventory items that ShopWindow turns into shop cells.
 */
using FullInspector;

public class ShopItems : BalanceObject
{
    public readonly InventoryItemBase[] Items;
}
