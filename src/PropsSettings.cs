/*
 * Balance entry linking a searchable prop to its shop item.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PropsSettings : BalanceObject
{
    public readonly ShopItem m_ShopItem;
}
