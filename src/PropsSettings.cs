using System.Runtime.CompilerServices;
using I2.Loc;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PropsSettings : BalanceObject
{
    public readonly ShopItem m_ShopItem;
}
