/*
 * Balance data for a purchasable prop, with a counter of returned stock. Install first uses up a
 * returned unit for free; only when none remain does it notify the quest condition and charge the
 * price. The counter is not serialized, so it starts at zero.
 */
using FullInspector;
using UnityEngine;

public class ShopItem : BalanceObject {

    public enum ItemSize {
        Small,
        Middle,
        Big
    }

    [InspectorName(( "Название" ))]
    public readonly string m_Name;

    [InspectorName(( "Цена" ))]
    public readonly int m_Price;

    public readonly ItemSize m_Size;
    public readonly GameObject m_Prefab;
    public readonly Texture Texture;
    public readonly float RentAddition;

    [NotSerialized]
    private int m_Count;

    public int count {
        get { return m_Count; }
    }

    public void Install() {
        if ( m_Count > 0 ) {
            m_Count--;
        } else {
            QuestManager.instance.InvokeCondition<BuyPropsCondition>(this);
            Funds.instance.BuyFurniture(m_Price, m_Name, InventoryItemBase.CurrencyInShop.Money);
        }
    }
    public void Return() {
        m_Count++;
    }
    public void Clear() {
        m_Count = 0;
    }
}
