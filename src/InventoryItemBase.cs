/*
 * An item asset. Inventories hold clones (Clone keeps the asset's name, by which items are matched)
 * and count how many of it they hold; AddCount and RemCount raise CountChangedEvent, and Inventory
 * drops an item whose count reaches zero.
 */
using System;
using UnityEngine;

public class InventoryItemBase : BalanceObject
{
	public enum CurrencyInShop
	{
		Money,
		StatePoints
	}

	public Sprite icon;

	public Sprite Preview;

	public string Name;

	public string Description;

	public int Price;

	public int StatePointsPrice;

	public InventoryItemBase.CurrencyInShop Currency;

	public bool IgnoreSteal;

	public int count = 1;

	public event Action<InventoryItemBase> CountChangedEvent;

	public static InventoryItemBase FindItem(string id)
	{
		return BalanceObject.Find<InventoryItemBase>(id);
	}

	public void AddCount(int value)
	{
		this.count += value;
		this.OnCountChanged();
	}

	public void RemCount(int value)
	{
		this.count = Mathf.Max(0, this.count - value);
		this.OnCountChanged();
	}

	private void OnCountChanged()
	{
		if (this.CountChangedEvent != null)
		{
			this.CountChangedEvent(this);
		}
	}

	public virtual InventoryItemBase Clone()
	{
		return this.Clone<InventoryItemBase>();
	}

	public T Clone<T>() where T : InventoryItemBase
	{
		T item = (T)UnityEngine.Object.Instantiate<InventoryItemBase>(this);
		item.name = base.name;
		return item;
	}

	public bool Compare(InventoryItemBase item)
	{
		return (object)item != null && base.name.Equals(item.name);
	}

	public virtual void Present(Npc npc)
	{
	}

	public virtual int GetPresentReaction(Npc npc)
	{
		return 0;
	}
}
