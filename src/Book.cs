/*
 * Drives the in-game book window, a set of tab pages for quests, directives, dossier, report
 * results, economics and bills, each fed from a singleton manager. Start wires list data sources
 * and manager events. The report, economics and dossier pages are set up lazily on their first
 * selection. Update binds directives once and refreshes the rented-apartment and money labels
 * every frame. Show, OnShow and OnClose share the m_Closed flag, so opening and closing must
 * alternate with those callbacks, and each Open*Page method shows the book before choosing the
 * page to select.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Book : BehaviourSingleton<Book>
{   
    public ListView m_ActiveQuestsList;
    public ListView m_InactiveQuestsList;
    public TabPage m_QuestsPage;
    public Animator m_QuestsButtonAnimator;

    public ListView m_DirectivesList;
    public TabPage m_DirectivesPage;
    public Animator m_DirectivesButtonAnimator;

    public Text m_RedTitle;
    public Text m_OrangeTitle;
    public Text m_YellowTitle;
    public TabPage m_ForbiddenPage;
    public ListView m_ForbiddenRedList;
    public ListView m_ForbiddenOrangeList;
    public ListView m_ForbiddenYellowList;

    public ListView m_DossierApartmentsList;
    public DossierView m_Dossier;
    public GameObject m_DossierIndex;
    public TabPage m_DossierPage;
    public Animator m_DossierButtonAnimator;
    public Animator m_NewInfoDossierAnimator;
    
    public TabPage m_EconomicsPage;
    public Text m_RentedApartments;
    public Text m_TotalMoney;
    public ListView m_DaysStatistics;
    public GameObject m_DayStatisticsPrefab;

    public ListView m_ReportResults;
    public TabPage m_ReportResultsPage;
    public Animator m_ReportResultsButtonAnimator;
    
    public ListView m_Bills;
    public TabPage m_BillsPage;
    public Animator m_BillsButtonAnimator;

    public Animator m_Animator;
    public Animator m_GlowButtonAnimator;
    public Toggle m_Toggle;
    public AudioSource m_BookAudio;

    /// <summary>
    /// Cached once in Start; Update counts the rented entries of this array every frame.
    /// </summary>
    private Apartment[] m_Apartments;
    /// <summary>
    /// Each of these flags is set the first time its page is handled, so that page's one-time setup
    /// does not run again.
    /// </summary>
    private bool m_ReportResultsInitialized;
    private bool m_DossierInitialized;
    private bool m_EconimicsInitialized;
    private bool m_BillsInitialized;

    /// <summary>
    /// True until OnShow runs and true again after OnClose; Show only opens the book while it is
    /// true and only hides it while it is false.
    /// </summary>
    private bool m_Closed = true;
    /// <summary>
    /// Guards the directives binding that Update performs, so it happens only once.
    /// </summary>
    private bool m_Init;
    
    public bool Shown { get; set; }
    
    /// <summary>
    /// Collected at the end of Start; Show reads it to remember whichever page is currently
    /// selected.
    /// </summary>
    private TabPage[] m_TabPages;
    /// <summary>
    /// Page to reselect after the book opens; Show and the Open*Page methods set it, and OnShow
    /// applies it and clears it.
    /// </summary>
    private TabPage m_SelectedPage;
    
    public WindowOutline m_WindowOutline;

    private void Start()
    {
        // Must be filled before Update runs, because Update reads m_Apartments for the rented
        // counter.
        m_Apartments = Apartment.GetAllApartments();

        // Only quests flagged ShowInBook trigger the quests button cue; other unlocked quests give
        // no cue.
        BehaviourSingleton<QuestManager>.instance.QuestUnlockedEvent += q =>
        {
            if (q.ShowInBook)
            {
                OnAddQuest();
            }
        };

        // The dossier index lists only apartments whose settings mark them visible, with one
        // DossierApartmentInfo for each.
        m_DossierApartmentsList.Clear();
        foreach (var apartment in m_Apartments.Where(a => a.m_Settings.m_Visible))
        {
            var item = m_DossierApartmentsList.CreateItem<DossierApartmentInfo>(null);
            item.SetApartment(apartment);
        }

        // Of the controllers on this object, the first with ActiveQuests set renders active quests
        // and the first without it renders inactive ones.
        var viewsControllers = GetComponents<GroupedQuestViewsController>();
        var activeViewsController = viewsControllers.FirstOrDefault(vc => vc.ActiveQuests);
        var inactiveViewsController = viewsControllers.FirstOrDefault(vc => !vc.ActiveQuests);

        // Both quest lists follow the QuestManager collections; each view is created or updated by
        // its controller, which also receives the quest's ShowInBook value.
        m_ActiveQuestsList.SetDataSource(BehaviourSingleton<QuestManager>.instance.activeQuests,
            (QuestView questView, Quest quest) => { activeViewsController.CreateOrUpdateQuestView(questView, quest, quest.ShowInBook); }, true);
        
        m_InactiveQuestsList.SetDataSource(BehaviourSingleton<QuestManager>.instance.inactiveQuests,
            (QuestView questView, Quest quest) => { inactiveViewsController.CreateOrUpdateQuestView(questView, quest, quest.ShowInBook); }, true);
        
        BehaviourSingleton<Directives>.instance.DirectivePublishedEvent += OnDirectiveAdded;

        // Report results are bound only on the page's first selection; after that the list follows
        // ReportChecker.reportResults.
        m_ReportResultsPage.OnSelected.AddListener(() =>
        {
            if (!m_ReportResultsInitialized)
            {
                m_ReportResultsInitialized = true;
                
                m_ReportResults.SetDataSource(BehaviourSingleton<ReportChecker>.instance.reportResults,
                    (ReportResultView resultView, ReportResult result) => { resultView.Init(result); }, false);
            }
        });

        BehaviourSingleton<ReportChecker>.instance.CheckResultEvent += OnNewReportResult;

        // The economics page gets a single DayStatisticsView with no day, so its figures refresh
        // every frame from Funds.
        m_EconomicsPage.OnSelected.AddListener(() =>
        {
            if (!m_EconimicsInitialized)
            {
                m_EconimicsInitialized = true;
                m_DaysStatistics.CreateItem<DayStatisticsView>(m_DayStatisticsPrefab).Init(null, BehaviourSingleton<Funds>.instance);
            }
        });

        // On the first selection the dossier is reset to the apartment index. On every selection,
        // if an npc dossier is open under back/npc_dossier, the tutorial is checked again for that
        // npc.
        m_DossierPage.OnSelected.AddListener(() =>
        {
            if (!m_DossierInitialized)
            {
                m_DossierInitialized = true;
                m_Dossier.gameObject.SetActive(false);
                m_DossierIndex.SetActive(true);
            }

            var back = m_DossierPage.transform.Find("back/npc_dossier").gameObject;
            if (back.activeSelf)
            {
                CheckTutorialStep(back.GetComponent<DossierView>().Npc);
            }
        });

        // m_BillsInitialized is still false here, so the listener is added once. Each selection of
        // the bills page then sets the data source again, and each bill's view pays that bill
        // through BillChecker.
        if (!m_BillsInitialized)
        {
            m_BillsInitialized = true;
            m_BillsPage.OnSelected.AddListener(()=>
                {
                    m_Bills.SetDataSource(BehaviourSingleton<BillChecker>.instance.bills, (BillView view, BillChecker.Bill bill) =>
                        {
                            view.Init(bill, () =>
                                {
                                    BehaviourSingleton<BillChecker>.instance.PayBill(bill);
                                });
                        }, false);
                }
            );
        }

        // Without includeInactive, only TabPages on objects that are active at this moment are
        // collected.
        m_TabPages = GetComponentsInChildren<TabPage>();
    }

    /// <summary>
    /// Called from every Update, but the directives list is bound to the published directives only
    /// once, guarded by m_Init.
    /// </summary>
    private void Init()
    {
        if (!m_Init)
        {
            m_DirectivesList.SetDataSource(BehaviourSingleton<Directives>.instance.publishedDirectives,
                (DirectiveView directiveView, Directive directive) => { directiveView.UpdateState(directive); }, false);
            
            m_Init = true;
        }
    }
    
    /// <summary>
    /// Called from an npc entry in the dossier index; it shows that npc's dossier and advances the
    /// tutorial if the tutorial expects this npc.
    /// </summary>
    public void OnClickApartmentIndex(Npc npc)
    {
        m_Dossier.UpdateState(npc);
        CheckTutorialStep(npc);
    }

    /// <summary>
    /// When the tutorial accepts this npc's dossier, the ReportNpc step is switched off and the
    /// ReportMoveEvidence and ReportInfo steps are switched on.
    /// </summary>
    private void CheckTutorialStep(Npc npc)
    {
        if (WorktableTutorial.instance.CheckNpcDossier(npc))
        {
            WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.ReportNpc);
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportMoveEvidence);
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportInfo);
        }
    }

    public void OpenQuestsPage()
    {
        Show(true);
        
        // The quests page is chosen and selected even when Show returned early.
        m_SelectedPage = m_QuestsPage;
        m_QuestsPage.SetSelected();
    }

    public void OpenQuestsPage(Quest quest, bool isGroup)
    {
        OpenQuestsPage();
        // The quest is highlighted from a coroutine, so the view search runs after a delay rather
        // than immediately.
        StartCoroutine(SelectQuest(quest, isGroup));
    }
    
    private IEnumerator SelectQuest(Quest quest, bool isGroup)
    {
        yield return new WaitForSeconds(0.2f);
        if (quest.ShowInBook)
        {
            var scrollRect = m_QuestsPage.GetComponentInChildren<MoveableScrollRect>();
            // Views are matched only on Quests[0]. With isGroup, any view whose first quest shares
            // the group id matches; without it, the first quest must equal this quest.
            var questView = m_QuestsPage.GetComponentsInChildren<QuestView>().FirstOrDefault(v => !isGroup ? v.Quests[0].Equals(quest) : v.Quests[0].GroupId.Equals(quest.GroupId));
            if (questView != null)
            {
                // Scrolls the matched view into place, then plays its highlight effect.
                scrollRect.MoveToItem(questView.GetComponent<RectTransform>(), false);
                questView.GetComponent<ItemHighlightingEffect>().ShowSelectionEffect();
            }
        }
    }

    public void OpenDossierPage()
    {
        // Inactive dossier views are included, so every npc dossier returns to the index before
        // the book opens.
        m_DossierPage.GetComponentsInChildren<DossierView>(true).Modify(v => v.Back());
        
        Show(true);
        
        m_SelectedPage = m_DossierPage;
        m_DossierPage.SetSelected();
    }

    public void OpenDossierPage(Apartment apartment)
    {
        OpenDossierPage();
        // No entry matches if the apartment was not listed or its entry is inactive, and then
        // nothing is highlighted.
        var dossierInfo = m_DossierPage.GetComponentsInChildren<DossierApartmentInfo>().FirstOrDefault(v => v.GetApartment().Equals(apartment));
        if (dossierInfo != null)
        {
            dossierInfo.GetComponent<ItemHighlightingEffect>().ShowSelectionEffect();
        }
    }

    public void OpenDirectivesPage()
    {
        Show(true);
        
        m_SelectedPage = m_DirectivesPage;
        m_DirectivesPage.SetSelected();
    }

    public void OpenReportResultsPage()
    {
        Show(true);
        
        m_SelectedPage = m_ReportResultsPage;
        m_ReportResultsPage.SetSelected();
    }

    public void OpenEconomicsPage()
    {
        Show(true);
        
        m_SelectedPage = m_EconomicsPage;
        m_EconomicsPage.SetSelected();
    }

    public void OpenBillsPage()
    {
        Show(true);

        m_SelectedPage = m_BillsPage;
        m_BillsPage.SetSelected();
    }

    /// <summary>
    /// Opens or closes the book. It returns early when the book is already in the requested state,
    /// and also when m_Closed forbids the change. For example, Show(false) straight after
    /// Show(true), before OnShow has run, finds show false and m_Closed true, so the call is
    /// ignored.
    /// </summary>
    public void Show(bool show)
    {
        if (Shown == show)
        {
            return;
        }

        if (show != m_Closed)
        {
            return;
        }

        if (show)
        {
            // Remembers the page selected at this moment so it can be reselected after opening; an
            // Open*Page method overwrites this after Show returns.
            m_SelectedPage = m_TabPages.FirstOrDefault(p => p.selected);
        }

        // Clears UI focus so that no control stays selected across an open or a close.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        Shown = show;

        // The animator's visible flag controls the window stack and GUI focus: the window is
        // pushed and focused only if it was not already visible, and popped and closed only if it
        // was.
        var wasVisible = m_Animator.GetBool("visible");
        
        if (show && !wasVisible)
        {
            GetComponent<CloseableWindow>().AddToStack();
            GuiManager.instance.FocusRight(m_WindowOutline, true, false);
        }
        else if (!show)
        {
            if (wasVisible)
            {
                GetComponent<CloseableWindow>().RemoveFromStack();
                GuiManager.instance.CloseRight(true);
            }
        }
        
        m_Animator.SetBool("visible", show);
        m_BookAudio.Play();

        if (m_SelectedPage)
        {
            m_SelectedPage.SetSelected();
        }
    }

    /// <summary>
    /// Called once the book has opened; it allows hiding again, reapplies the remembered page and
    /// then forgets it.
    /// </summary>
    public void OnShow()
    {
        m_Closed = false;
        if (m_SelectedPage)
        {
            m_SelectedPage.SetSelected();
            m_SelectedPage = null;
        }
    }

    /// <summary>
    /// Called once the book has closed. It returns the dossier to its start state and deselects the
    /// quests, dossier, directives and report pages, while economics and bills keep their
    /// selection. Setting m_Closed lets Show open the book again.
    /// </summary>
    public void OnClose()
    {
        m_DossierPage.OnButtonClick();
        m_DossierPage.GetComponentsInChildren<DossierView>().Modify(v => v.Back());

        m_QuestsPage.SetSelected(false);
        m_DossierPage.SetSelected(false);
        m_DirectivesPage.SetSelected(false);
        m_ReportResultsPage.SetSelected(false);
            
        m_Closed = true;
    }

    /// <summary>
    /// No cue is given if the dossier page is already selected.
    /// </summary>
    public void OnAddDossierInfo()
    {
        if (m_DossierPage.selected)
        {
            return;
        }
        m_NewInfoDossierAnimator.SetTrigger("Show");
        m_DossierButtonAnimator.SetTrigger("Show");
    }

    public void OnAddQuest()
    {
        m_QuestsButtonAnimator.SetTrigger("Show");
    }
    
    public void OnAddBill()
    {
        m_BillsButtonAnimator.SetTrigger("Show");
    }

    public void OnNewReportResult(ReportResult result)
    {
        m_ReportResultsButtonAnimator.SetTrigger("Show");
    }

    /// <summary>
    /// Besides the button cue, every directive view in the list is passed the new directive through
    /// UpdateBack.
    /// </summary>
    private void OnDirectiveAdded(Directive d)
    {
        m_DirectivesButtonAnimator.SetTrigger("Show");
        foreach (Transform child in m_DirectivesList.transform)
        {
            child.GetComponent<DirectiveView>().UpdateBack(d);
        }
    }

    /// <summary>
    /// True only when the book exists, its CloseableWindow is at the top of the window stack and
    /// Shown is set.
    /// </summary>
    public static bool IsBookTop()
    {
        if (!BehaviourSingleton<Book>.instance)
        {
            return false;
        }
        return BehaviourSingleton<CloseableWindowsStack>.instance.GetTopWindow() ==
               BehaviourSingleton<Book>.instance.GetComponent<CloseableWindow>() &&
               BehaviourSingleton<Book>.instance.Shown;
    }

    private void Update()
    {
        Init();

        // Example: with 3 of 10 apartments rented this shows the LC.T(384) string followed by "
        // 3/10"; with money at 250 the next line shows the LC.T(385) string followed by " $250".
        m_RentedApartments.text = LC.T(384) + " " + m_Apartments.Count(a => a.rented) + "/" + m_Apartments.Length;
        m_TotalMoney.text = LC.T(385) + " $" + BehaviourSingleton<Funds>.instance.money;
    }
}
