// Money in item form: the player's inventory turns it into Nominal money on arrival.
public class InventoryItemMoney : InventoryItem
{
	public int Nominal;
}
