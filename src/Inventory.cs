/*
 * Keeps a list of items keyed by name. Adding a name already held merges into that entry's count,
 * and an entry is dropped once its count reaches zero. New entries enter only through AddInternal,
 * which subscribes CountChanged so that later count changes reach this inventory's events. OnSave
 * and OnLoad share one queue layout: the entry count, then a name and a count for each entry, in
 * that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Inventory<T> : IEnumerable<T>, IEnumerable where T : InventoryItemBase
{
	public delegate void InventoryDlegate(T item);

	private ObservableList<T> m_Items = new ObservableList<T>();

	public event Inventory<T>.InventoryDlegate ItemAddedEvent;

	public event Inventory<T>.InventoryDlegate ItemRemovedEvent;

	public event Inventory<T>.InventoryDlegate ItemCountChangedEvent;

	public int Count
	{
		get
		{
			return this.m_Items.Count<T>();
		}
	}

	/// <summary>
	/// Example: entries "a" with 3 and "b" with 1 enqueue 2, "a", 3, "b", 1.
	/// </summary>
	public void OnSave(Queue<object> data)
	{
		data.Enqueue(this.m_Items.Count<T>());
		foreach (T item in this.m_Items)
		{
			data.Enqueue(item.name);
			data.Enqueue(item.count);
		}
	}

	public void OnLoad(Queue<object> data)
	{
		// Clearing first makes the loaded entries replace the current ones instead of merging into
		// them.
		this.Clear();
		int itemCount = (int)data.Dequeue();
		while (itemCount-- > 0)
		{
			// Each entry is rebuilt from the item found by its saved name and merged through Add,
			// which clones it again when the name is new.
			T item = (T)InventoryItemBase.FindItem((string)data.Dequeue()).Clone();
			int count = (int)data.Dequeue();
			this.Add(item, count);
		}
	}

	public IObservableCollection<T> sourceList
	{
		get
		{
			return this.m_Items;
		}
	}

	public void Add(T[] _items)
	{
		foreach (T item in _items)
		{
			this.Add(item);
		}
	}

	public T Add(T item)
	{
		if (item == null)
		{
			Debug.LogError(string.Empty);
		}
		// An existing entry with the same name absorbs the count. Only a new name gets a clone
		// inserted, so the caller's instance is not stored.
		T t = this.Find(item.name);
		if (t != null)
		{
			t.AddCount(item.count);
		}
		else
		{
			t = (T)item.Clone();
			this.AddInternal(t);
		}
		if (this.ItemAddedEvent != null)
		{
			this.ItemAddedEvent(t);
		}
		if (this.ItemCountChangedEvent != null)
		{
			this.ItemCountChangedEvent(t);
		}
		return t;
	}

	public T Add(T item, int count)
	{
		T t = this.Find(item.name);
		if (t != null)
		{
			t.AddCount(count);
		}
		else
		{
			// A count of 0 set here is raised to 1 by AddInternal.
			t = (T)item.Clone();
			t.count = count;
			this.AddInternal(t);
		}
		if (this.ItemAddedEvent != null)
		{
			this.ItemAddedEvent(t);
		}
		if (this.ItemCountChangedEvent != null)
		{
			this.ItemCountChangedEvent(t);
		}
		return t;
	}

	public T Find(string id)
	{
		return this.m_Items.Find((T i) => i.name.Equals(id));
	}

	public T[] Remove(T[] items, bool invokeCallback = false)
	{
		List<T> removed = new List<T>();
		foreach (T item in items)
		{
			removed.Add(this.Remove(item, invokeCallback));
		}
		return removed.ToArray();
	}

	public T Remove(T item, bool invokeCallback = false)
	{
		T t = this.Find(item.name);
		if (t != null)
		{
			// Entries leave m_Items only in CountChanged, when their count reaches zero.
			t.RemCount(t.count);
			if (invokeCallback && this.ItemRemovedEvent != null)
			{
				this.ItemRemovedEvent(t);
			}
		}
		return t;
	}

	public T Remove(T item, int count, bool invokeCallback = false)
	{
		T t = this.Find(item.name);
		if (t != null)
		{
			t.RemCount(count);
			if (invokeCallback && this.ItemRemovedEvent != null)
			{
				this.ItemRemovedEvent(t);
			}
		}
		return t;
	}

	public void Clear()
	{
		foreach (T t in this.m_Items)
		{
			// Unsubscribing first stops cleared items from calling back into this inventory. Clear
			// raises no removed event.
			t.CountChangedEvent -= this.CountChanged;
		}
		this.m_Items.Clear();
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return this.m_Items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.m_Items.GetEnumerator();
	}

	private void AddInternal(T item)
	{
		if (item.count == 0)
		{
			item.count = 1;
		}
		// Index 0 puts the newest entry first.
		this.m_Items.Insert(0, item);
		item.CountChangedEvent += this.CountChanged;
	}

	private void RemoveInternal(T item)
	{
		item.CountChangedEvent -= this.CountChanged;
		this.m_Items.Remove(item);
	}

	private void CountChanged(InventoryItemBase item)
	{
		if (this.ItemCountChangedEvent != null)
		{
			// Listeners get this inventory's entry for that name before a zero-count entry is
			// removed.
			this.ItemCountChangedEvent(this.Find(item.name));
		}
		if (item.count == 0)
		{
			this.RemoveInternal((T)item);
		}
	}
}
