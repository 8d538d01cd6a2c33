/*
 * A cell of the player's inventory: icon, count, a toggle showing the item in the ItemDescription,
 * dragging onto a props window, and a buy button (shown by InventoryWindow.ShowPrice while a dealer
 * trades) by which the dealer buys one, at ForbiddenPriceCoefPlayer times the price if forbidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItemView : DraggableDossierView<InventoryItemBase>
{
	public Toggle m_SelectButton;

	public GameObject m_BuyButton;

	public Text m_PriceText;

	public Text m_CountText;

	public GameObject m_CountImage;

	private void Awake()
	{
		this.m_SelectButton.onValueChanged.AddListener(this.OnSelect);
	}

	public void Init(InventoryItemBase item)
	{
		this.item = item;
		this.m_Image.sprite = item.icon;
		this.Update();
	}

	private void Update()
	{
		this.m_CountText.text = this.item.count.ToString();
		this.m_CountImage.SetActive(this.item.count > 1);
		this.m_PriceText.text = this.GetSalePrice().ToString();
	}

	private int GetSalePrice()
	{
		float coef = BehaviourSingleton<Directives>.instance.IsItemForbidden(this.item) ? BalanceSingleton<GameSettings>.instance.ForbiddenPriceCoefPlayer : 1f;
		return (int)(this.item.Price * coef);
	}

	private void OnSelect(bool select)
	{
		InventoryWindow.instance.Description.Show(select ? this.item : null);
	}

	public void OnBuyClick()
	{
		BehaviourSingleton<Funds>.instance.AddNpcSaleMoney(this.GetSalePrice());
		BehaviourSingleton<QuestManager>.instance.InvokeCondition<SellItemToDealer>(new object[] { this.item });
		this.item.RemCount(1);
	}

	protected override bool CanDrag()
	{
		return true;
	}

	protected override void OnBeginDrag(PointerEventData eventData)
	{
	}

	protected override void OnDrag(PointerEventData eventData)
	{
	}

	protected override void OnEndDrag(PointerEventData eventData)
	{
		GameObject target = eventData.pointerCurrentRaycast.gameObject;
		InventoryDropHandler handler = target ? target.GetComponentInParent<InventoryDropHandler>() : null;
		if (handler)
		{
			// Dropped back on its own window, it only clears the highlight.
			handler.Drop(handler == base.GetComponentInParent<InventoryDropHandler>() ? null : this.item);
		}
	}
}
