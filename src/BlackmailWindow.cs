/*
 * Runs a blackmail form. The player picks a roomer, an apartment, a directive number and a date
 * from dropdowns and drags dossier items into a list. Send becomes possible only when all four
 * dropdowns are past index 0 and at least one item is present. Send files the blackmail with
 * ReportChecker, scored by Check, then closes the window and opens the report results page.
 * Cancelling returns the dropped items to their NPCs' dossiers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BlackmailWindow : DropHandler<DossierItem>
{
	public DropdownEx m_NpcList;
	public DropdownEx m_ApartmentsList;
	public DropdownEx m_DirectivesList;
	public DropdownEx m_DatesList;
	public ListView m_ItemsList;
	public Button m_SendButton;
	public Outline m_SelectEffect;
	public GameObject m_DropText;
	public LocalizedText m_PlaceText;
	public WindowOutline m_WindowOutline;

	ObservableList<DossierItem> m_Items = new ObservableList<DossierItem>();

	/// <summary>
	/// The copy takes the prefab's position and sibling index, so it sits where the prefab sits in
	/// draw order. Init runs before the window joins the close stack and focus moves to the middle.
	/// </summary>
	static public GameObject Show(Transform parent, GameObject prefab)
	{
		GameObject window = Instantiate(prefab);
		window.transform.SetParent(parent, false);
		window.transform.position = prefab.transform.position;
		window.transform.localScale = Vector3.one;
        window.SetActive(true);
		window.GetComponent<BlackmailWindow>().Init();
		window.transform.SetSiblingIndex(prefab.transform.GetSiblingIndex());
		window.GetComponent<CloseableWindow>().AddToStack();
		GuiManager.instance.ClearCurrent();
		GuiManager.instance.SelectFirst(GuiManager.FocusState.Middle, false, true);

		return window;
	}

	private void Init()
	{
		foreach (Directive d in BehaviourSingleton<Directives>.instance.publishedDirectives)
		{
			m_DirectivesList.options.Add(new DropdownEx.OptionData(d.number.ToString()));
			DropdownEx.OptionData date = new DropdownEx.OptionData(Misc.ToString(d.Date, false));
			// A date is added only if Contains finds no equal option already there.
			if (!m_DatesList.options.Contains(date))
				m_DatesList.options.Add(date);
		}

		// The localized text is used as a format string, and the paid item's nominal is inserted
		// at its placeholder.
		string placeText = String.Format(m_PlaceText.text, BalanceSingleton<GameSettings>.instance.BlackmailPaidItem.Nominal);
		m_PlaceText.localizeAllMatches = false;
		m_PlaceText.text = placeText;

		m_ItemsList.SetDataSource<DossierForbiddenItemView, DossierItem>(m_Items, (DossierForbiddenItemView view, DossierItem item) => { view.Init(item, true); });

		var npcs = GetNpcs();

		m_NpcList.options.AddRange(npcs.Select(npc => new DropdownEx.OptionData(npc.GetName())));
		m_NpcList.onValueChanged.AddListener(UpdateState);
		m_ApartmentsList.onValueChanged.AddListener(UpdateState);
		m_DirectivesList.onValueChanged.AddListener(UpdateState);
		m_DatesList.onValueChanged.AddListener(UpdateState);
		UpdateState(0);
		GuiManager.instance.FocusCenter(m_WindowOutline, true, true);

		m_Items.ChangedEventT += delegate (ObservableCollectionEvent _e, DossierItem[] _items) { this.UpdateState(0); };
	}

	public void UpdateState(int val)
	{
		// Index 0 of each dropdown counts as no choice. This is called again whenever a dropdown
		// or the item list changes, and the int argument is ignored.
		m_SendButton.interactable = m_NpcList.value > 0 && m_ApartmentsList.value > 0 && m_DirectivesList.value > 0 && m_DatesList.value > 0 && m_Items.Count > 0;
	}

	public void Close(bool ok)
	{
		// On cancel, each dropped item goes back into the dossier of its Npc. After a send, the
		// items are not returned.
		if (!ok)
		{
			foreach (DossierItem i in m_Items)
			{
				BehaviourSingleton<Dossier>.instance.GetDossier(i.Npc).Add(i);
			}
		}

		GetComponent<CloseableWindow>().RemoveFromStack();
		Destroy(gameObject);
		GuiManager.instance.CloseMiddle();
	}

	public void Send()
	{
		// The roomer is found by its displayed name. If two roomers share a name, the first match
		// is used.
		Npc npc = Apartment.GetAllRoomers().FirstOrDefault(n => n.GetName() == m_NpcList.options[m_NpcList.value].text);
		
		// An unknown name, or a roomer not available for a report, is filed as a failed blackmail.
		// For an unknown name, every Npc in the scene is searched by name as a fallback.
		if (npc == null || !ReportChecker.instance.AvailableForRaport(npc))
		{
            if (npc == null)
            {
                // fake npc
                npc = Misc.GetAllObjectsInScene<Npc>().FirstOrDefault(n => n.GetName() == m_NpcList.options[m_NpcList.value].text);
            }

			ReportChecker.instance.AddBlackmail(npc, false);
			ReportChecker.instance.CheckBlackmail(npc, false, false);
		}
		else
		{
			npc.apartment.AddBlackmail(npc);
			// The directive caption parses as an int because Init fills that list with directive
			// numbers.
			ReportChecker.instance.AddBlackmail(npc, Check(m_ApartmentsList.value, int.Parse(m_DirectivesList.captionText.text), m_DatesList.captionText.text, m_Items, npc));
		}

		Close(true);
		Book.instance.OpenReportResultsPage();
	}

	protected override void OnDrop(DossierItem item)
	{
		m_Items.Insert(0, item);
	}

	protected override bool CanDrop(DossierItem item)
	{
		return m_Items.IndexOf(item) == -1;
	}

	protected override void OnDragEnter()
	{
		if (CanDrop(draggingItem))
        {
			m_SelectEffect.enabled = true;
        }
    }

	protected override void OnDragExit()
	{
		m_SelectEffect.enabled = false;
	}

	/// <summary>
	/// Returns true when the chosen apartment matches and either a dropped item is compromising for
	/// the NPC, or the directive and date match a published directive that forbids an action or
	/// item in a dossier entry about this NPC. For example, directive 3 with its correct date and a
	/// forbidden item of this NPC gives true, unless AddBlackmailedDirective rejects 3.
	/// </summary>
	bool Check(int apartment, int directive, string date, IEnumerable<DossierItem> items, Npc npc) {
		if (apartment != npc.apartment.number) {
			return false;
		}

		// Compromat skips the directive and date checks, and no directive is recorded on the NPC
		// in that case.
		if (HasCompromat(npc)) {
			return true;
		}

		Directive real_directive = BehaviourSingleton<Directives>.instance.publishedDirectives.FirstOrDefault(d => d.number == directive);

		if (real_directive == null || !Misc.ToString (real_directive.Date, false).Equals (date)) {
			return false;
		}

		bool directive_ok = false;

		foreach (DossierItem item in items) {
			if (item.Action != null && item.Npc == npc && real_directive.IsForbidden (item.Action)) {
				directive_ok = true;
				break;

			} else if (item.Item != null && item.Npc == npc && real_directive.IsForbidden (item.Item)) {
				directive_ok = true;
				break;
			};			
		}

		if (directive_ok && !npc.AddBlackmailedDirective(directive)) {
			return false;
		}

		return directive_ok;
	}

	bool HasCompromat(Npc npc) {
		foreach (DossierItem item in m_Items) {
			if (item.Item != null) {
				// The match is by item name only. Actions are ignored, and the item's Npc is not
				// compared.
				if (npc.Data.Сompromising.Count(i => i.name.Equals(item.Item.name)) > 0) {
					return true;
				}
			}
		}
		return false;
	}

	void Update()
	{
		// The drop hint shows only while the list is empty. Action3 sends only when the button is
		// interactable, and Action4 cancels.
		m_DropText.SetActive(m_Items.Count == 0);
		if (InputService.action.Action3.WasPressed)
		{
			if (m_SendButton.interactable)
				Send();
		}
		else if (InputService.action.Action4.WasPressed)
		{
			Close(false);
		}
	}

	private IEnumerable<Npc> GetNpcs()
	{
		return Apartment.GetAllRoomers().Where(r => r.apartment != null && r.apartment.number != 0);
	}
}
