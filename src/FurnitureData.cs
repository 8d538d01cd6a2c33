/*
 * Read-only balance entry for one furniture type: its size class, prefab, NPC actions for adding
 * and removing it, a texture and a rent addition.
 */
using FullInspector;
using UnityEngine;

public class FurnitureData : BalanceObject
{
    public enum ItemSize
    {
        Small,
        Middle,
        Big
    }

    [InspectorName("Название")]
    public readonly string m_Name;
    public readonly ItemSize m_Size;
    public readonly GameObject m_Prefab;
    public readonly NPCAction AddAction;
    public readonly NPCAction RemoveAction;
    public readonly Texture Texture;
    public readonly float RentAddition = 0;
}
