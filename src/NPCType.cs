/*
 * Balance data for one npc type: value ranges for mood, patriotism and loyalty, plus its inventory
 * items.
 */
using UnityEngine;

public class NPCType
{
    public NPCTypes Id;
    public Vector2 MoodRange;
    public Vector2 PatriotismRange;
    public Vector2 LoyaltyRange;
    public InventoryItem[] Items;

    public enum NPCTypes
    {
        None,
        Sanguine,
        Phlegmatic,
        Holeric,
        Melancholic
    }
}
