/*
 * Quest step that finds the roomer whose data equals Npc and hands Modify a delegate that removes
 * Item from each props inventory in that roomer's apartment. It logs an error when no roomer
 * matches.
 */
using System.Linq;
using UnityEngine;

public class RemoveItemFromNpcApartment : QuestAction
{
	public NPCData Npc;

	public InventoryItemBase Item;

	public override void Run()
	{
		Npc npc = Apartment.GetAllRoomers().FirstOrDefault((Npc n) => n.Data.Equals(Npc));
		if (npc)
		{
			SearchableProps[] props = npc.apartment.GetProps();
			props.Modify(delegate(SearchableProps p)
			{
				p.Inventory.Remove(Item, false);
			});
		}
		else
		{
			Debug.LogError("can't found npc");
		}
	}
}
