/*
 * Balance asset for one NPC: kind, gender, audio tag, name, photo, age, descriptions and dialogue
 * ids, baggage, type, job, interests, compromising items and blackmail crafted items.
 */
using System;
using UnityEngine;

using FullInspector;


public class NPCData : BalanceObject {
    private static NPCData[] allNpcData;

    /// <summary>
    /// Same lazy cache as NPCAction.AllNpcActions: the setter only clears it, so the next read
    /// reloads all loaded NPCData assets.
    /// </summary>
    public static NPCData[] AllNpcData {
        get {
            if (allNpcData == null) {
                allNpcData = Resources.FindObjectsOfTypeAll<NPCData>();
            }
            return allNpcData;
        }
        set { allNpcData = null; } // для инспектора
    }

    public enum NPCKind {
        Adult,
        Child,
        Animal
    }

    public enum NPCGender {
		Man,
        Woman,
    }

    public NPCKind NpcKind;

    public ActionAudio.AudioTags AudioTag;

    public NPCGender Gender;
    public string FirstName;
    public string LastName;
    public Sprite Photo;
    public int Age;
    public string Description;

    public string RentDescription;// про "аренду" квартиры
    public string defaultDialog;
    public string offenceDialog;
    public string ImmuneMessage;
    
	[FullInspector.InspectorName("Багаж")]
    public InventoryItem[] Items;

    public NPCType Type;
    public Job Job;
    /// <summary>
    /// Empty arrays by default, so these lists are non-null on new assets.
    /// </summary>
    public NPCInterest[] Interests = new NPCInterest[0];

    [FullInspector.InspectorName("Компромат")]
    public InventoryItem[] Сompromising = new InventoryItem[0];
    public InventoryItem[] BlackmailCraftedItems;

    void OnValidate() {
    }
}
