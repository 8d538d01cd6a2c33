/*
 * Holds one furniture item at a placement spot inside an apartment, working with the item
 * currently held by FurnitureController. Pointer enter previews the held item at the cell's
 * parent, exit moves it back to world origin, and pressing installs it, returning any previous
 * occupant first and then notifying the controller. Installed items are parented to the cell's
 * parent. Start must run before Enable or CanInstall, because it caches the child components and
 * the Apartment.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FurnitureCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
	public ShopItem ShopItem { get; private set;}
	public Transform Item { get; private set; }
	public Apartment apartmet { get; private set; }

	public ShopItem.ItemSize ItemSize;
	public Button ShopButton;
	public Button RemoveButton;

	Collider[] m_Collider;
	Renderer[] m_Renderer;
	Canvas[] m_Canvas;

	private bool m_ShowButtons;
	private bool m_PointerDown;

	void Start()
	{
		m_Collider = GetComponentsInChildren<Collider>(true);
		m_Renderer = GetComponentsInChildren<Renderer>(true);
		m_Canvas = GetComponentsInChildren<Canvas>(true);
		apartmet = GetComponentInParent<Apartment>();
	}

	void Update () {}

	/// <summary>
	/// Setting ShopItem before InstallGodMode(Transform) sends that method's Install call to the
	/// newly chosen shop item.
	/// </summary>
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		Transform item = FurnitureController.instance.GetCursorItem();
		ShopItem shopItem = FurnitureController.instance.GetShopItem();
		if (item && shopItem)
		{
			if (ShopItem != null)
				ReturnItem();
			ShopItem = shopItem;
			InstallGodMode(item);
			FurnitureController.instance.ItemInstalled();
		}
	}

	/// <summary>
	/// Previews the held item on the cell's parent and moves the current occupant to world origin
	/// meanwhile; exit puts the occupant back at its local origin.
	/// </summary>
	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		Transform item = FurnitureController.instance.GetCursorItem();
		if (item)
		{
			item.position = transform.parent.position;
			if (Item)
				Item.transform.position = Vector3.zero;
		}
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		Transform item = FurnitureController.instance.GetCursorItem();
		if (item)
		{
			item.transform.position = Vector3.zero;
		}
		if (Item)
			Item.transform.localPosition = Vector3.zero;
	}

	public bool IsEmpy()
	{
		return Item == null;
	}

	public bool CanInstall()
	{
		return apartmet != null;
	}

	public void InstallGodMode(ShopItem _item)
	{
		if (this.ShopItem != null)
		{
			ReturnItem();
		}

		GameObject item = Instantiate(_item.m_Prefab);
		if (item)
		{
			this.ShopItem = _item;
			InstallGodMode(item.transform);
		}
	}

	/// <summary>
	/// Skips occupied cells and, unlike the god-mode path, neither calls ShopItem.Install nor
	/// refreshes the buttons.
	/// </summary>
	public void InstallByNpc(ShopItem _item)
	{
		if (this.ShopItem != null)
		{
			return;
		}

		GameObject item = Instantiate(_item.m_Prefab);
		if (item)
		{
			this.ShopItem = _item;
			Install(item.transform);
		}
	}

	/// <summary>
	/// Requires ShopItem to be set already; destroys any leftover Item before placing the new one.
	/// </summary>
	public void InstallGodMode(Transform _item)
	{
		ShopItem.Install();

		if (Item)
		{
			Destroy(Item.gameObject);
			Item = null;
		}

		Install(_item);

		UpdateButtons();
	}

	/// <summary>
	/// Items sit at the origin of the cell's parent with no rotation, not under the cell itself.
	/// </summary>
	void Install(Transform _item)
	{
		Item = _item;
		Item.parent = transform.parent;
		Item.localPosition = Vector3.zero;
		Item.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// The item's colliders are set to the inverse of the cell's, so while the cell is enabled for
	/// placement the installed item's colliders are off.
	/// </summary>
	public void Enable(bool _enable)
	{
		if (!gameObject.activeInHierarchy)
			return;

		foreach (Collider collider in m_Collider)
		{
			collider.enabled = _enable;
		}

		foreach (Renderer renderer in m_Renderer)
		{
			renderer.enabled = _enable;
		}

		foreach (Canvas canvas in m_Canvas)
		{
			canvas.enabled = _enable;
		}

		if (Item)
		{
			Collider[] colliders = Item.GetComponentsInChildren<Collider>();
			foreach (Collider collider in colliders)
			{
				collider.enabled = !_enable;
			}
			Item.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Destroys the item object and hands the shop item back through Return.
	/// </summary>
	void ReturnItem()
	{
		Destroy(Item.gameObject);
		ShopItem.Return();

		Item = null;
		ShopItem = null;

		UpdateButtons();
	}

	public void ShowButtons(bool _show)
	{
		m_ShowButtons = _show;
		UpdateButtons();
	}

	private void UpdateButtons()
	{
		if (m_ShowButtons)
		{
			ShopButton.gameObject.SetActive(true);
			RemoveButton.gameObject.SetActive(false);
		}
		else
		{
			ShopButton.gameObject.SetActive(false);
			RemoveButton.gameObject.SetActive(false);
		}
	}
}
