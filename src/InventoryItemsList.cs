public class InventoryItemsList : BalanceObject
{
	public InventoryItem[] Items;
}
