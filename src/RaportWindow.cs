/*
 * Report form: the player picks a roomer, an apartment, a directive and a date from dropdowns,
 * then drags dossier evidence onto the window and sends it to ReportChecker. Show instantiates the
 * window from a prefab and Init fills the dropdowns and binds the evidence list. UpdateState
 * enables Send only when every field is filled, and it runs after every dropdown and list change.
 * Close puts dropped evidence back into the NPC dossiers and destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class RaportWindow : DropHandler<DossierItem>
{
    public Text m_Title;
    public Text m_Department;
    public DropdownEx m_NpcList;
    public DropdownEx m_ApartmentsList;
    public DropdownEx m_DirectivesList;
    public DropdownEx m_DatesList;
    public ListView m_ItemsList;
    public Button m_SendButton;
    public Outline m_SelectEffect;
    public GameObject m_DropText;
    public WindowOutline m_WindowOutline;

    private ObservableList<DossierItem> m_Items = new ObservableList<DossierItem>();


    /// <summary>
    /// The clone takes the prefab's position and sibling index, so it appears exactly where the
    /// prefab sits.
    /// </summary>
    public static GameObject Show(Transform parent, GameObject prefab)
    {
        GameObject window = Instantiate(prefab);
        window.transform.SetParent(parent, false);
        window.transform.position = prefab.transform.position;
        window.transform.localScale = Vector3.one;
        window.SetActive(true);
        window.GetComponent<RaportWindow>().Init();
        window.transform.SetSiblingIndex(prefab.transform.GetSiblingIndex());
        window.GetComponent<CloseableWindow>().AddToStack();
        GuiManager.instance.ClearCurrent();
        GuiManager.instance.SelectFirst(GuiManager.FocusState.Middle);
        return window;
    }

    private void Init()
    {
        // The title is built from the localized format string and the next report number,
        // reportNumber + 1.
        m_Title.text = string.Format(LC.T(589), BehaviourSingleton<ReportChecker>.instance.reportNumber + 1);
        foreach (var directive in BehaviourSingleton<Directives>.instance.publishedDirectives)
        {
            m_DirectivesList.options.Add(new DropdownEx.OptionData(directive.number.ToString()));
            var date = new DropdownEx.OptionData(Misc.ToString(directive.Date, false));
            // A date already in the list is skipped, as judged by Contains on the option.
            if(!m_DatesList.options.Contains(date))
            {
                m_DatesList.options.Add(date);
            }
        }
        m_ItemsList.SetDataSource(m_Items, (DossierForbiddenItemView view, DossierItem item) =>
        {
            view.Init(item, true);
        }, false);
        UpdateState(0);
        m_NpcList.options.AddRange(Apartment.GetAllRoomers().Where(n => BehaviourSingleton<ReportChecker>.instance.AvailableForRaport(n)).Select(npc => new DropdownEx.OptionData(npc.GetName())));
        m_NpcList.onValueChanged.AddListener(UpdateState);
        m_ApartmentsList.onValueChanged.AddListener(UpdateState);
        m_DirectivesList.onValueChanged.AddListener(UpdateState);
        m_DatesList.onValueChanged.AddListener(UpdateState);
        m_Items.ChangedEventT +=(e,items)=> UpdateState(0);
        GuiManager.instance.FocusCenter(m_WindowOutline);
    }

    public void UpdateState(int val)
    {
        // Option 0 of each dropdown does not count as a choice; Send needs a value above 0 in all
        // four and at least one evidence item.
        bool active = m_NpcList.value > 0 && 
            m_ApartmentsList.value > 0 &&
            m_DirectivesList.value > 0 &&
            m_DatesList.value > 0 &&
            m_Items.Count > 0;
        m_SendButton.interactable = active;
        if (active)
        {
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportSend);
        }
    }

    public void Close(bool ok)
    {
        // Every dropped item is handed back to the dossier of the NPC it belongs to.
        Misc.Modify(m_Items, it => BehaviourSingleton<Dossier>.instance.GetDossier(it.Npc).Add(it));
        GetComponent<CloseableWindow>().RemoveFromStack();
        Destroy(gameObject);
        GuiManager.instance.CloseMiddle();
    }

    public void Send()
    {
        // Destroy is deferred to the end of the frame, so the dropdowns and m_Items are still
        // readable after Close.
        Close(true);
        // The NPC is found by matching the selected option text against roomer names, so First
        // throws if no roomer has that name.
        Npc npc = Apartment.GetAllRoomers().First(n => n.GetName() == m_NpcList.options[m_NpcList.value].text);
        // The apartment index is shifted down by one to skip option 0, and the directive number is
        // parsed from the caption text.
        Raport raport = new Raport(npc, m_Department.text, m_ApartmentsList.value - 1, int.Parse(m_DirectivesList.captionText.text), m_DatesList.captionText.text, m_Items.ToArray());
        BehaviourSingleton<ReportChecker>.instance.AddRaport(raport);
        WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.WorktableResult);
        WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportInfo);
        WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportSend);
        BehaviourSingleton<Book>.instance.OpenReportResultsPage();
    }

    protected override void OnDrop(DossierItem item)
    {
        m_Items.Insert(0, item);
        WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportMoveEvidence);
    }

    protected override bool CanDrop(DossierItem item)
    {
        // The same dossier item cannot be dropped twice.
        return m_Items.IndexOf(item) == -1;
    }

    protected override void OnDragEnter()
    {
        // The highlight appears only when the dragged item would be accepted.
        if (CanDrop(DropHandler<DossierItem>.draggingItem))
        {
            m_SelectEffect.enabled = true;
        }
    }

    protected override void OnDragExit()
    {
        m_SelectEffect.enabled = false;
    }

    private void Update()
    {
        m_DropText.SetActive(m_Items.Count == 0);

        // Gamepad shortcuts: Action3 sends when the form is complete, and Action4 closes without
        // sending.
        if (InputService.action.Action3.WasPressed)
        {
            if (m_SendButton.interactable)
            {
                Send();
            }
        }
        else if (InputService.action.Action4.WasPressed)
        {
            Close(false);
        }
    }
}
