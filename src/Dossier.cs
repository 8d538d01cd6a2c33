/*
 * Keeps one NpcDossier per Npc, created on first request, and routes items and actions into them.
 * DossierInterest and DossierItem wrap either an item or an action together with related data. The
 * unread check first creates dossiers for every roomer in every apartment, then reports whether
 * any dossier is unread. An arrested NPC's dossier is dropped, and saving writes the count
 * followed by each dossier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//class to store interests of npc
public class DossierInterest
{ 
	public bool first_look;

	public NPCInterest interest { get; private set; }

	public InventoryItemBase item { get; private set; }

	public NPCAction action { get; private set; }

	public bool usedInCharacteristic;

	/// <summary>
	/// Each constructor sets only one of item or action, and the other stays null.
	/// </summary>
	public DossierInterest(NPCInterest _interest, InventoryItemBase _item)
	{
		interest = _interest;
		item = _item;
	}

	public DossierInterest(NPCInterest _interest, NPCAction _action)
	{
		interest = _interest;
		action = _action;
	}
}

//wraps item and action for a dossier
public class DossierItem
{
	public bool first_look;
	
	public NPCAction Action { get; private set; }

	public InventoryItemBase Item { get; private set; }

	public Npc Npc { get; private set; }

	public DossierItem(InventoryItemBase item, Npc n)
	{
		Item = item;
		Npc = n;
	}

	public DossierItem(NPCAction action, Npc n)
	{
		Action = action;
		Npc = n;
	}

	/// <summary>
	/// Copies whichever of action and item the interest holds, and Npc stays null.
	/// </summary>
	public DossierItem(DossierInterest interest)
	{
		//do not use null objects
		if(interest.action != null)
		{
			Action = interest.action;
		}

		if(interest.item != null)
		{
			Item = interest.item;
		}
	}
}

public class Dossier : BehaviourSingleton<Dossier>, SaveLoadHandler {

	List<NpcDossier> m_Dossiers = new List<NpcDossier>();

	void Awake() {
		SaveLoadManager.Handle(this);
	}

	/// <summary>
	/// Looks up the dossier by Npc reference and creates and stores one on a miss, so repeated
	/// calls return the same instance. A null npc returns null.
	/// </summary>
	public NpcDossier GetDossier(Npc npc) {
		if(npc == null) {
			return null;
		}

		var dossier = m_Dossiers.FirstOrDefault(nd => nd.Npc == npc);
		if (dossier == null) {
			dossier = new NpcDossier(npc);
			m_Dossiers.Add(dossier);
		}

		return dossier;
	}

	public bool AddItem(Npc npc, InventoryItemBase item) {
		return GetDossier(npc).AddItem(item);
	}

	public bool AddAction(Npc npc, NPCAction action) {
		return GetDossier(npc).AddAction(action);
	}

	/// <summary>
	/// This getter has side effects: every roomer gets a dossier even if none was requested before.
	/// </summary>
	public bool unread { 
		get {
			// create dossiers
			foreach(var apartment in Apartment.GetAllApartments()) {
				if(apartment.roomers != null) {
					foreach(var roomer in apartment.roomers) {
						GetDossier(roomer);
					}
				}
			}

			return m_Dossiers.Count(d => d.unread) > 0;
		}
	}

	/// <summary>
	/// Once the dossier is removed, a later GetDossier for the same npc builds a new one.
	/// </summary>
	public void Arrested(Npc npc) {
		var dossier = m_Dossiers.FirstOrDefault(d => d.Npc == npc);
		if(dossier != null) {
			m_Dossiers.Remove(dossier);
		}
	}
	
	void SaveLoadHandler.OnSave(Queue<object> data) {
		data.Enqueue(m_Dossiers.Count);

		foreach(var d in m_Dossiers)
			d.OnSave(data);
	}

	void SaveLoadHandler.OnLoad(Queue<object> data) {
		m_Dossiers.Clear();

		// Reads the count written by OnSave, then builds that many dossiers, each taking its own
		// values from the queue.
		int count = (int)data.Dequeue();
		while(count-->0)
			m_Dossiers.Add(new NpcDossier(data));
	}

	string SaveLoadHandler.HandlerID() {
		return SaveLoadManager.GetUID(gameObject);
	}
}
