/*
 * Collects the player's characteristic of one roomer (NPC, apartment, sex, family member, job and
 * dropped interests) and submits it to ReportChecker. Show instantiates the prefab, registers it
 * as a closeable window and runs Init, which fills the dropdowns from the current roomers and
 * routes every input change to UpdateState. UpdateState gates the send button. Dropdown index 0 is
 * treated as "nothing chosen", and the parallel lists m_Npcs and m_JobsData are read at value - 1.
 * Send builds the Characteristic, closes the window and opens the report results page.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacteristicsWindow : DropHandler<DossierInterest>
{
	public Text m_Department;
	public DropdownEx m_NpcList;
	public DropdownEx m_ApartmentList;
	public Toggle m_Male;
	public Toggle m_Female;
	public DropdownEx m_FamilyList;
	public DropdownEx m_JobsList;
	public ListView m_InterestsList;
	public Button m_SendButton;
	public Outline m_SelectEffect;
	public GameObject m_DropText;
	public Text m_AwardText;
	public WindowOutline m_WindowOutline;

	/// <summary>
	/// Interests dropped onto the window; any change to it re-runs UpdateState through
	/// ChangedEventT.
	/// </summary>
	ObservableList<DossierInterest> m_Interests = new ObservableList<DossierInterest>();
	/// <summary>
	/// Set only by ResetFamilyListValue when an NPC is picked; Send reports this NPC.
	/// </summary>
	Npc m_Npc;
	/// <summary>
	/// Parallel to the family dropdown and read at index value - 1, so the leading null is what
	/// option 1 resolves to.
	/// </summary>
	List<Npc> m_Npcs = new List<Npc>();
	/// <summary>
	/// Parallel to the job options added in Init; job option k maps to m_JobsData[k - 1].
	/// </summary>
	List<Job> m_JobsData = new List<Job>();

	/// <summary>
	/// Snapshot of the family options authored in the prefab, restored at the top of every rebuild.
	/// </summary>
	List<string> m_StartFamilyList = new List<string>();

	public static GameObject Show(Transform parent, GameObject prefab)
	{
		var window = Instantiate(prefab);
		window.transform.SetParent(parent, false);
		window.transform.position = prefab.transform.position;
		window.transform.localScale = Vector3.one;
		window.SetActive(true);

		window.GetComponent<CloseableWindow>().AddToStack();
		window.GetComponent<CharacteristicsWindow>().Init();
		// Takes the prefab's sibling index so the copy draws at the same depth as the template.
		window.transform.SetSiblingIndex(prefab.transform.GetSiblingIndex());

		GuiManager.instance.ClearCurrent();
		GuiManager.instance.SelectFirst(GuiManager.FocusState.Middle, false, true);

		return window;
	}

	void Init()
	{
		// Must be captured before the first UpdateFamilyList call, which clears the dropdown's
		// options.
		m_StartFamilyList.AddRange(m_FamilyList.options.Select(data => data.text));
		UpdateFamilyList(null);

		m_InterestsList.SetDataSource<DossierInterestView, DossierInterest>(m_Interests,
		(view, interest) =>
		{
			view.Init(interest, true);
		}, false);

		UpdateState(0);

		Npc[] npcs = GetNpcs();
		m_NpcList.options.AddRange(npcs.Select(npc => new DropdownEx.OptionData(npc.GetName())));

		// Each job is listed once even when several roomers share it.
		npcs.Select(n => n.Job)
			.Distinct()
			.Modify(job =>
		   {
			   m_JobsList.options.Add(new DropdownEx.OptionData(LC.T(job.SreId, false)));
			   m_JobsData.Add(job);
		   });

		// Registered before UpdateState so the family list is rebuilt and m_Npc refreshed for the
		// new NPC.
		m_NpcList.onValueChanged.AddListener(ResetFamilyListValue);
		m_NpcList.onValueChanged.AddListener(UpdateState);
		m_ApartmentList.onValueChanged.AddListener(UpdateState);
		m_FamilyList.onValueChanged.AddListener(UpdateState);
		m_JobsList.onValueChanged.AddListener(UpdateState);
		// The toggle's bool is discarded; UpdateState ignores its argument anyway.
		m_Male.onValueChanged.AddListener(v => UpdateState(0));
		m_Female.onValueChanged.AddListener(v => UpdateState(0));

		m_Interests.ChangedEventT += (e, objects) => UpdateState(0);

		GuiManager.instance.FocusCenter(m_WindowOutline, true, true);
	}

	/// <summary>
	/// Sending needs a choice in every dropdown (index above 0), at least one interest and either
	/// sex toggle on. The int parameter only lets this method serve as a dropdown listener.
	/// </summary>
	public void UpdateState(int val)
	{
		m_SendButton.interactable = m_NpcList.value > 0
									&& m_ApartmentList.value > 0
									&& m_FamilyList.value > 0
									&& m_JobsList.value > 0
									&& m_Interests.Count > 0
									&& (m_Male.isOn || m_Female.isOn);
	}

	void ResetFamilyListValue(int val)
	{
		// The NPC is found by matching the shown option text to GetName; if two roomers share a
		// name, the first wins.
		m_Npc = GetNpcs().FirstOrDefault(n => n.GetName() == m_NpcList.options[m_NpcList.value].text);

		var familyNpc = m_FamilyList.value != 0 ? m_Npcs[m_FamilyList.value - 1] : null;

		if (m_Npc == familyNpc)
			m_FamilyList.value = 0;

		UpdateFamilyList(m_Npc);

		// FindIndex + 1 converts back to an option index. If the remembered family member is the
		// newly chosen NPC, it was skipped in the rebuild, FindIndex returns -1 and the value
		// becomes 0.
		m_FamilyList.value = familyNpc != null ? m_Npcs.FindIndex(n => n == familyNpc) + 1 : 0;
		// Caption is set by hand so it matches the rebuilt options.
		m_FamilyList.captionText.text = m_FamilyList.options[m_FamilyList.value].text;
	}

	/// <summary>
	/// Rebuilds the family options, leaving out the given NPC so nobody can be picked as their own
	/// relative; null excludes nobody.
	/// </summary>
	void UpdateFamilyList(Npc npc)
	{
		m_Npcs.Clear();
		m_Npcs.Add(null);

		m_FamilyList.options.Clear();
		m_FamilyList.options.AddRange(m_StartFamilyList.Select(text => new DropdownEx.OptionData(text)));

		foreach (Npc familyMember in GetNpcs())
		{
			if (familyMember.Equals(npc))
				continue;
			string text = string.Format(LC.T(13645), LC.T(familyMember.GetName(), false));
			m_FamilyList.options.Add(new DropdownEx.OptionData(text));
			m_Npcs.Add(familyMember);
		}
	}

	public void Close()
	{
		GetComponent<CloseableWindow>().RemoveFromStack();
		Destroy(gameObject);
		GuiManager.instance.CloseMiddle();
	}

	public void Send()
	{
		Npc reportedNpc = m_Npc;
		string department = m_Department.text;
		int newApartment = m_ApartmentList.value;
		// Male maps to gender 0; anything else, including neither toggle, maps to 1.
		int sex = m_Male.isOn ? 0 : 1;

		Characteristic characteristic = new Characteristic(reportedNpc,
															department, newApartment,
															(NPCData.NPCGender)sex,
															 m_Npcs[m_FamilyList.value - 1],
															 m_JobsData[m_JobsList.value - 1],
															 m_Interests.ToArray()
															);

		BehaviourSingleton<ReportChecker>.instance.AddCharacteristics(characteristic);

		Close();
		BehaviourSingleton<Book>.instance.OpenReportResultsPage();
	}

	protected override void OnDrop(DossierInterest item)
	{
		// New interests go to the top of the list; the award preview is recalculated from the new
		// count.
		m_Interests.Insert(0, item);
		m_AwardText.text = Characteristic.CalculateAward(m_Interests.Count).ToString();
	}

	protected override bool CanDrop(DossierInterest item)
	{
		// Rejects interests already used in an earlier characteristic and duplicates within this
		// one.
		return !item.usedInCharacteristic && !m_Interests.Contains(item);
	}

	protected override void OnDragEnter()
	{
		if (CanDrop(DropHandler<DossierInterest>.draggingItem))
			m_SelectEffect.enabled = true;
	}

	protected override void OnDragExit()
	{
		m_SelectEffect.enabled = false;
	}

	void Update()
	{
		m_DropText.SetActive(m_Interests.Count == 0);

		// Gamepad shortcuts: Action3 submits only when the send button is enabled, Action4 closes.
		if (InputService.action.Action3.WasPressed)
		{
			if (m_SendButton.interactable)
				Send();
		}
		else if (InputService.action.Action4.WasPressed)
		{
			Close();
		}
	}

	Npc[] GetNpcs()
	{
		// Only roomers assigned to an apartment with a non-zero number count as selectable NPCs.
		return Apartment.GetAllRoomers()
						.Where(r => r.apartment != null && r.apartment.number != 0)
						.ToArray();
	}
}
