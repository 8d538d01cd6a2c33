/*
 * Shows the contents of one searched container in a list bound to the container's inventory. It is
 * tied to the player's inventory window through the shared toggle and CurrentPropsWindow. Each
 * item dropped here moves one unit into the container and notifies quest conditions, while TakeAll
 * moves everything the other way through InventoryWindow.DropItem. While enabled, the window
 * listens for changes to the container list so it can refresh the take-all button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PropsInventoryWindow : InventoryDropHandler
{
	public ListView m_ItemsList;

	public Outline m_SelectEffect;

	public Text m_Title;

	public PropsItemDescription m_Description;

	private SearchableProps m_Props;

	public WindowOutline m_WindowOutline;

	public Npc[] npcs
	{
		get
		{
			// Null when the container belongs to no apartment; otherwise, that apartment's
			// roomers.
			return (!(this.m_Props.Apartment != null)) ? null : this.m_Props.Apartment.roomers;
		}
	}

	public void Show(SearchableProps props)
	{
		this.m_ItemsList.Clear();
		InventoryWindow.instance.InventoryToggle.isOn = true;
		InventoryWindow.instance.CurrentPropsWindow = this;
		// m_Props must be set before SetActive(true), because OnEnable subscribes to
		// m_Props.Inventory.
		this.m_Props = props;
		base.gameObject.SetActive(true);
		base.GetComponent<CloseableWindow>().AddToStack();
		this.m_ItemsList.SetDataSource<PropsInventoryItemView, InventoryItemBase>(props.Inventory.sourceList, delegate(PropsInventoryItemView inventoryItemView, InventoryItemBase inventoryItem)
		{
			inventoryItemView.Init(inventoryItem);
		}, false);
		this.m_Description.gameObject.SetActive(false);
		this.m_Description.ItemsList = props.Inventory.sourceList;
		this.m_Description.UpdateTakeAllButton();
		this.m_Title.text = props.GetName();
		GuiManager.instance.FocusCenter(this.m_WindowOutline, true, true);
	}

	public void TakeAll()
	{
		if (!BehaviourSingleton<Player>.instance.CanTakeAll())
		{
			return;
		}
		// Iterates over a copy, because each take changes counts and can remove entries from the
		// container list.
		List<InventoryItemBase> list = Enumerable.ToList<InventoryItemBase>(this.m_Props.Inventory.sourceList);
		Misc.Modify<InventoryItemBase>(list, delegate(InventoryItemBase item)
		{
			// Moves one unit at a time until the entry is empty, so the loop depends on each take
			// lowering item.count.
			while (item.count > 0)
			{
				InventoryWindow.instance.DropItem(item);
			}
		});
	}

	private void OnEnable()
	{
		((IObservableCollection)this.m_Props.Inventory.sourceList).ChangedEvent += new Action<ObservableCollectionEvent, object[]>(this.UpdateTakeAllButton);
	}

	private void OnDisable()
	{
		((IObservableCollection)this.m_Props.Inventory.sourceList).ChangedEvent -= new Action<ObservableCollectionEvent, object[]>(this.UpdateTakeAllButton);
		this.m_ItemsList.Clear();
	}

	private void UpdateTakeAllButton(ObservableCollectionEvent op, object[] items)
	{
		this.m_Description.UpdateTakeAllButton();
	}

	public void Close()
	{
		// Releases the center focus only when a props window is registered, matching the
		// FocusCenter call in Show.
		if (InventoryWindow.instance.CurrentPropsWindow)
		{
			GuiManager.instance.CloseMiddle();
		}
		InventoryWindow.instance.InventoryToggle.isOn = false;
		InventoryWindow.instance.CurrentPropsWindow = null;
		base.gameObject.SetActive(false);
		base.GetComponent<CloseableWindow>().RemoveFromStack();
	}

	public void DropItem(InventoryItemBase item)
	{
		item.RemCount(1);
		// Add either merges into an entry with the same name or stores a clone, so the container
		// does not keep the dragged instance.
		this.m_Props.Inventory.Add(item, 1);
		BehaviourSingleton<QuestManager>.instance.InvokeCondition<TakeObjectCondition>(new object[]
		{
			item,
			1
		});
		if (BehaviourSingleton<Player>.instance.CurrentApartment)
		{
			BehaviourSingleton<QuestManager>.instance.InvokeCondition<PutItemToApartment>(new object[]
			{
				BehaviourSingleton<Player>.instance.CurrentApartment,
				this.m_Props,
				item
			});
		}
	}

	protected override void OnDrop(InventoryItemBase item)
	{
		this.DropItem(item);
	}

	protected override bool CanDrop(InventoryItemBase item)
	{
		return (object)item != null;
	}

	protected override void OnDragEnter()
	{
		InventoryItemView[] itemViews = base.GetComponentsInChildren<InventoryItemView>();
		if (itemViews.Count((InventoryItemView i) => i.item.Equals(DropHandler<InventoryItemBase>.draggingItem)) == 0)
		{
			this.m_SelectEffect.enabled = true;
		}
	}

	protected override void OnDragExit()
	{
		this.m_SelectEffect.enabled = false;
	}

	private void LateUpdate()
	{
		// On a gamepad, Action3 acts as the take-all button.
		if (InputService.IsGamepad())
		{
			if (InputService.action.Action3.WasPressed)
			{
				this.TakeAll();
			}
		}
	}
}
