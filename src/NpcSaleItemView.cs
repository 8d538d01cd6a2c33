/*
 * One row in an NPC's shop list: it shows an item's icon, name, stock and price, and buys a single
 * unit on click or on gamepad Action1. The price is fixed once in Init and raised when Directives
 * marks the item as forbidden. Selection, hover and gamepad focus all report to the parent
 * NpcShopWindow. There, a pinned selection takes precedence over brief previews.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NpcSaleItemView : MonoBehaviour, IGamepadSelectable
{
    public Image m_Icon;
    public Image m_ToggleIcon;
    public Text m_PriceText;
    public Toggle m_Toggle;
    public Text m_NameText;
    public Text m_CountText;
    public GameObject m_CountImage;

    private InventoryItemBase m_Item;
    private Npc m_Npc;
    private NpcShopWindow m_Window;
    private bool m_Selected = false;
    private int m_Price;

    public void Init(InventoryItemBase item, Npc npc)
    {
        // Example: Price 10, PriceCoef 2, forbidden item with ForbiddenPriceCoef 3 gives m_Price
        // 60; a permitted item gives 20.
        var coef = !BehaviourSingleton<Directives>.instance.IsItemForbidden(item) ? 1 : BalanceSingleton<GameSettings>.instance.ForbiddenPriceCoef;
        m_Price = item.Price * BalanceSingleton<GameSettings>.instance.PriceCoef * coef;
        m_Icon.sprite = item.icon;
        m_ToggleIcon.sprite = item.icon;
        m_PriceText.text = m_Price.ToString();
        m_CountText.text = item.count.ToString();
        m_Item = item;
        m_Npc = npc;
        m_Toggle.group = BehaviourSingleton<SceneGui>.instance.GetComponent<ToggleGroup>();
        m_NameText.text = item.Name;
        m_Window = GetComponentInParent<NpcShopWindow>();
    }

    public void OnBuyClick()
    {
        // Money equal to the price is enough; only a strictly higher price is refused.
        if (m_Price > BehaviourSingleton<Funds>.instance.money)
        {
            MessageBox.Show("$574");
            return;
        }
        BehaviourSingleton<Player>.instance.inventory.Add(m_Item, 1);
        // The price is deducted by passing its negative to AddNpcSaleMoney.
        BehaviourSingleton<Funds>.instance.AddNpcSaleMoney(-m_Price);
        InventoryWindow.instance.ShowPrice();
        m_Npc.OnSaleItem(m_Item);
        // The dealer's stock is decremented, and the entry is removed from SaleItems once the last
        // unit is sold.
        if (m_Item.count > 1)
        {
            m_Item.count--;
        }
        else
        {
        	m_Npc.SaleItems.Remove(m_Item, false);
        }
        BehaviourSingleton<QuestManager>.instance.InvokeCondition<GetItemFromDealerCondition>(new object[] { m_Item });
    }

    public void OnSelect(bool select)
    {
        // Action1 also triggers OnAction1, the buy path, so selection changes in that frame are
        // ignored.
        if (InputService.action.Action1.WasPressed)
        {
            return;
        }

        m_Window.OnSelect(select ? m_Item : null);
        // Selecting an already selected row deselects it: the inventory toggles are disabled, the
        // pinned item is cleared and the row falls back to a hover preview.
        if (select && m_Selected)
        {
            BehaviourSingleton<SceneGui>.instance.DisableInventoryToggles();
            m_Window.OnSelect(null);
            OnPointerEnter();
            m_Selected = false;
        }
        else
        {
            m_Selected = select;
        }
    }

    public void OnPointerEnter()
    {
        // Hover previews are shown only while no item is pinned, so they never overwrite a real
        // selection.
        if (!m_Window.HasSelectedItem)
        {
            m_Window.OnSelect(m_Item, brief: true);
        }
    }

    public void OnPointerExit()
    {
        if (!m_Window.HasSelectedItem)
        {
            m_Window.OnSelect(null);
        }
    }

    public void Update()
    {
        m_CountText.text = m_Item.count.ToString();
        // The count badge is hidden when one unit or none is left.
        m_CountImage.SetActive(m_Item.count > 1);
    }

    public void OnGamepadSelect()
    {
        if (InputService.IsGamepad() && m_Window)
        {
            m_Window.OnSelect(m_Item, true);
        }
    }

    public void OnGamepadDeselect()
    {
        if (InputService.IsGamepad() && m_Window)
        {
            m_Window.OnSelect(null);
        }
    }

    public void OnAction1()
    {
        OnBuyClick();
    }

    public void OnAction2()
    {
    }

    public void OnAction3()
    {
    }

    public void OnAction4()
    {
    }
}
