/*
 * Quest step that finds the apartment whose settings are ApartmentSettings and hands Modify a
 * delegate that removes Item from a prop's inventory.
 */
using System.Linq;
using UnityEngine;

public class RemoveItemFromApartment : QuestAction
{
	public ApartmentSettings ApartmentSettings;

	public InventoryItemBase Item;

	public override void Run()
	{
		Apartment apartment = Apartment.GetAllApartments().FirstOrDefault((Apartment a) => a.m_Settings == ApartmentSettings);
		apartment.GetProps().Modify(delegate(SearchableProps p)
		{
			p.Inventory.Remove(Item, false);
		});
	}
}
