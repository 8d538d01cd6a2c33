/*
 * Drives the player's inventory panel. A single instance, registered in Awake, is bound lazily to
 * the player's inventory list and is opened or closed through an animator flag, which also pushes
 * or pops the closeable-window stack and the left GUI focus. Dropping an item here hands it to the
 * player and notifies quest conditions. PropsInventoryWindow uses this instance to share the
 * toggle and to record the current props window.
 */
using InControl;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryWindow : InventoryDropHandler
{
	public Transform FlyTarget;

	public Animator m_Animator;

	public ListView m_ItemsList;

	public Outline m_SelectEffect;

	public WindowOutline m_WindowOutline;

	public ItemDescription Description;

	private bool m_Initiated;

	public Toggle InventoryToggle;

	private CanvasRenderer[] m_Renderers;

	public bool Shown
	{
		get;
		set;
	}

	public PropsInventoryWindow CurrentPropsWindow
	{
		get;
		set;
	}

	public static InventoryWindow instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		InventoryWindow.instance = this;
		this.InventoryToggle.interactable = InputService.IsMouse();
		InputService.action.OnLastInputTypeChanged += delegate(BindingSourceType inputType)
		{
			// The check skips the update once this component has been destroyed.
			if (this)
			{
				this.InventoryToggle.interactable = InputService.IsMouse();
			}
		};
		this.m_Renderers = base.GetComponentsInChildren<CanvasRenderer>();
	}

	public void Show(bool show)
	{
		// Opening is refused while the left focus area is occupied; closing always proceeds.
		if (show && !GuiManager.instance.IsClear(GuiManager.FocusState.Left))
		{
			return;
		}
		this.Description.gameObject.SetActive(false);
		// The list is bound once, on the first Show call, whether that call opens or closes the
		// window.
		if (!this.m_Initiated)
		{
			this.m_ItemsList.SetDataSource<InventoryItemView, InventoryItemBase>(BehaviourSingleton<Player>.instance.inventory.sourceList, delegate(InventoryItemView inventoryItemView, InventoryItemBase inventoryItem)
			{
				inventoryItemView.Init(inventoryItem);
			}, false);
			this.m_Initiated = true;
		}
		this.Shown = show;
		if (EventSystem.current)
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
		bool wasVisible = this.m_Animator.GetBool("visible");
		// Stack and focus change only when the animator flag actually flips, so a repeated
		// Show(true) does not push the window twice.
		if (show && !wasVisible)
		{
			base.GetComponent<CloseableWindow>().AddToStack();
			GuiManager.instance.FocusLeft(this.m_WindowOutline, true, true);
		}
		else if (!show && wasVisible)
		{
			base.GetComponent<CloseableWindow>().RemoveFromStack();
			GuiManager.instance.CloseLeft();
		}
		this.m_Animator.SetBool("visible", show);
	}

	public InventoryItemView[] InventoryItems
	{
		get
		{
			return base.GetComponentsInChildren<InventoryItemView>();
		}
	}

	public void ShowPrice()
	{
		InventoryItemView[] inventoryItems = this.InventoryItems;
		for (int i = 0; i < inventoryItems.Length; i++)
		{
			inventoryItems[i].m_BuyButton.SetActive(true);
		}
	}

	public void HidePrice()
	{
		InventoryItemView[] inventoryItems = this.InventoryItems;
		for (int i = 0; i < inventoryItems.Length; i++)
		{
			inventoryItems[i].m_BuyButton.SetActive(false);
		}
	}

	public void DropItem(InventoryItemBase item)
	{
		BehaviourSingleton<Player>.instance.TakeItem(item);
		// Passes -1 with the item; PropsInventoryWindow.DropItem invokes the same condition with
		// 1.
		BehaviourSingleton<QuestManager>.instance.InvokeCondition<TakeObjectCondition>(new object[]
		{
			item,
			-1
		});
	}

	public void SetVisible(bool value)
	{
		// Fades only the renderers collected in Awake, and turns the item list on or off
		// separately.
		Misc.Modify<CanvasRenderer>(this.m_Renderers, delegate(CanvasRenderer r)
		{
			r.SetAlpha((!value) ? 0f : 1f);
		});
		this.m_ItemsList.gameObject.SetActive(value);
	}

	protected override void OnDrop(InventoryItemBase item)
	{
		this.DropItem(item);
	}

	protected override bool CanDrop(InventoryItemBase item)
	{
		return true;
	}

	protected override void OnDragEnter()
	{
		InventoryItemView[] itemViews = base.GetComponentsInChildren<InventoryItemView>();
		// The outline lights only when the dragged item is not already shown here, so dragging
		// within this list leaves it off.
		if (itemViews.Count((InventoryItemView i) => i.item.Equals(DropHandler<InventoryItemBase>.draggingItem)) == 0)
		{
			this.m_SelectEffect.enabled = true;
		}
	}

	protected override void OnDragExit()
	{
		this.m_SelectEffect.enabled = false;
	}
}
