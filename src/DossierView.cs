/*
 * Shows one NPC's dossier page. UpdateState fills the photo, name, age, job and description from
 * the Npc, fetches that NPC's record from the Dossier singleton and binds its forbidden items and
 * interests to two list views. The page and m_Index are toggled as a pair: showing the page hides
 * the index, and Back reverses it. Each frame, Update matches the cheat button to the Cheats
 * object's active state and closes the page once the NPC no longer lives in an apartment.
 * RemoveItem relies on the record that UpdateState stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DossierView : MonoBehaviour
{
	public Npc Npc { get; private set; }

	public GameObject m_Index;
	public Image m_Photo;
	public Text m_NameText;
	public Text m_Age;
	public Text m_Job;
	public Text m_Desription;
	public ListView m_ForbiddenList;
	public ListView m_Interests;
	public Button m_CheatButton;

	public WindowOutline m_WindowOutline;

	NpcDossier m_NpcDossier;

	public void UpdateState(Npc npc)
	{
		// A null npc leaves the page unchanged, still showing the previous NPC.
		if (npc == null)
			return;
		this.Npc = npc;

		gameObject.SetActive(true);
		m_Index.SetActive(false);

		m_Photo.sprite = npc.Data.Photo;
		m_NameText.text = npc.GetName();
		m_Age.text = LC.T("loc_elderly_ui_old") + npc.Data.Age;
		m_Job.text = npc.Job.SreId;
		m_Desription.text = npc.Data.Description;

		m_NpcDossier = BehaviourSingleton<Dossier>.instance.GetDossier(npc);

		m_ForbiddenList.SetDataSource<DossierForbiddenItemView, DossierItem>(m_NpcDossier.forbiddenItems, (DossierForbiddenItemView view, DossierItem item) => {
			view.Init(item);
		});

		m_Interests.SetDataSource<DossierInterestView, DossierInterest>(m_NpcDossier.interests, (DossierInterestView view, DossierInterest interest) => {
			view.Init(interest);
		});

		// Opening the page counts as reading the record, after both lists are bound.
		m_NpcDossier.unread = false;
		// Old listeners are removed first so repeated UpdateState calls don't stack handlers.
		m_CheatButton.onClick.RemoveAllListeners();
		// The cheat adds the first directive's forbidden objects and actions, treating null arrays
		// as empty, then every item and action of the NPC's interests. It reads the Npc property
		// at click time.
		m_CheatButton.onClick.AddListener(() => {
			foreach (Directive.ForbiddenObject forbidden in BehaviourSingleton<Directives>.instance.directives[0].ForbiddenObjects ?? new Directive.ForbiddenObject[0])
				BehaviourSingleton<Dossier>.instance.AddItem(Npc, forbidden.Object);
			foreach (Directive.ForbiddenAction forbidden in BehaviourSingleton<Directives>.instance.directives[0].ForbiddenActions ?? new Directive.ForbiddenAction[0])
				BehaviourSingleton<Dossier>.instance.AddAction(Npc, forbidden.Action);
			foreach (NPCInterest interest in Npc.Data.Interests) {
				foreach (InventoryItem item in interest.InventoryItems)
					BehaviourSingleton<Dossier>.instance.AddItem(Npc, item);
				foreach (NPCAction action in interest.Actions)
					BehaviourSingleton<Dossier>.instance.AddAction(Npc, action);
			}
		});

		if (InputService.IsGamepad())
			GuiManager.instance.FocusRight(m_WindowOutline, false, true);
	}

	public void RemoveItem(DossierItem draggingItem)
	{
		m_NpcDossier.Remove(draggingItem);
	}

	public void Back()
	{
		gameObject.SetActive(false);
		m_Index.SetActive(true);

		if (InputService.IsGamepad())
			GuiManager.instance.CloseRight();
	}

	void Update()
	{
		bool cheats = BehaviourSingleton<Cheats>.instance != null && BehaviourSingleton<Cheats>.instance.gameObject.activeSelf;

		if (m_CheatButton.gameObject.activeSelf != cheats)
			m_CheatButton.gameObject.SetActive(cheats);

		var apartment = Npc.apartment;

		// The page closes when the NPC has no apartment or is no longer among its roomers.
		if (apartment == null || !apartment.roomers.Contains(Npc))
			Back();
	}

	void OnEnable()
	{
		// Paired with the unsubscribe in OnDisable, so a gamepad close reaches Back only while the
		// page is enabled.
		m_WindowOutline.OnGamepadClose += Back;
	}

	void OnDisable()
	{
		m_WindowOutline.OnGamepadClose -= Back;
	}
}
