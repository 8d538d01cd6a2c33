/*
 * Extends the base item with an info flag and info text, which are copied along with the
 * description when the item is cloned, and rates how an NPC would react to being shown the item.
 */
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
		List<NPCAction> actions = new List<NPCAction>();
		actions.AddRange(npc.ActionsList.UsualActions);
		foreach (NPCInterest interest in npc.Data.Interests)
		{
			actions.AddRange(interest.Actions);
		}
		foreach (NPCAction action in actions)
		{
			if (action.ExpendItems != null && action.ExpendItems.Count((InventoryItemBase i) => i.name.Equals(base.name)) > 0)
			{
				result = 1;
				break;
			}
		}
		// The result is 0 when none of the npc's usual or interest actions expends an item of this
		// name. It is 1 when one does and the npc's required items include this name, and 2 when
		// one does but the name is not required.
		if (result == 1 && npc.GetRequiredItems().Count((InventoryItemBase i) => i.name.Equals(base.name)) == 0)
		{
			result = 2;
		}
		return result;
	}
}
