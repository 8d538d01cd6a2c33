/*
 * Quest step that removes Item from the player's inventory.
 */
using UnityEngine;

public class RemoveItemFromInventory : QuestAction
{
	public InventoryItemBase Item;

	public override void Run()
	{
		BehaviourSingleton<Player>.instance.inventory.Remove(Item, false);
	}
}
