using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InventoryItem : InventoryItemBase
{
	public bool Info;

	public string InfoText;

	public override InventoryItemBase Clone()
	{
		InventoryItem inventoryItem = base.Clone<InventoryItem>();
		inventoryItem.Description = this.Description;
		inventoryItem.Info = this.Info;
		inventoryItem.InfoText = this.InfoText;
		return inventoryItem;
	}

	public override void Present(Npc npc)
	{
		npc.PresentItem(this);
	}

	public override int GetPresentReaction(Npc npc)
	{
		int result = 0;
		List<NPCAction> list = new List<NPCAction>();
		list.AddRange(npc.ActionsList.UsualActions);
		foreach (NPCInterest nPCInterest in npc.Data.Interests)
		{
			list.AddRange(nPCInterest.Actions);
		}
		foreach (NPCAction nPCAction in list)
		{
			if (nPCAction.ExpendItems != null && nPCAction.ExpendItems.Count((InventoryItemBase i) => i.name.Equals(base.name)) > 0)
			{
				result = 1;
				break;
			}
		}
		if (result == 1 && npc.GetRequiredItems().Count((InventoryItemBase i) => i.name.Equals(base.name)) == 0)
		{
			result = 2;
		}
		return result;
	}
}
