/*
 * Balance data for a job: name, string id, NPC action timetable, items, level, rent multiplier and
 * items for sale with counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Job : BalanceObject {
    public string Name;
    public string SreId;
    public NPCAction[] Timetable;
    public InventoryItem[] Items;
    public int Level;
    public float RentKoefficient = 1f;

    public Dictionary<InventoryItemBase, int> SaleItems = new Dictionary<InventoryItemBase, int>();
}
