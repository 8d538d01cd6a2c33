/*
 * Balance asset for an NPC interest: comment, description, related inventory items and NPC
 * actions.
 */
using UnityEngine;

public class NPCInterest : BalanceObject {
    public string Comment;
	public string Desription;
    public InventoryItem[] InventoryItems = new InventoryItem[0];
    public NPCAction[] Actions = new NPCAction[0];
}
