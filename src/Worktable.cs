/*
 * Toggles a worktable panel and manages three child windows opened from it, keeping at most one of
 * them open. Show(true) closes every stacked closeable window, hides the inventory, opens the
 * dossier page, registers on the close stack and advances the tutorial. Show(false) undoes those
 * steps and closes the child windows. Each frame, a child window's button is enabled only while
 * that window is absent or inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class Worktable : MonoBehaviour
{
    public CharacteristicsWindow m_CharacteristicsPrefab;
    public RaportWindow m_ReportPrefab;
    public BlackmailWindow m_BlackmailPrefab;
    public Button m_CharacteristicButton;
    public Button m_ReportButton;
    public Button m_BlackmailButton;
    public Book m_Book;
    public InventoryWindow m_Inventory;
    public WindowOutline m_WindowOutline;

    private GameObject m_CharacteristicWindow;
    private GameObject m_ReportWindow;
    private GameObject m_BlackmailWindow;
    private Npc m_Npc;

    public void Show(bool show)
    {
        if (show)
        {
            // Stacked windows are closed before this one joins the stack, so this window is not
            // closed along with them.
            BehaviourSingleton<CloseableWindowsStack>.instance.CloseAllWindows();
        }

        // The inventory is hidden while the worktable is open and shown again when it closes.
        m_Inventory.SetVisible(!show);

        gameObject.SetActive(show);
        if (show)
        {
            m_Book.OpenDossierPage();
            GetComponent<CloseableWindow>().AddToStack();

            // Opening the worktable activates the Report tutorial step; ShowReport retires that
            // step and activates ReportNpc.
            WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.Report);
            GuiManager.instance.FocusLeft(m_WindowOutline, true, true);
            BehaviourSingleton<SceneGui>.instance.AccelerationOff();
            BehaviourSingleton<SceneGui>.instance.PauseOff();
        }
        else
        {
            m_Book.Show(false);
            GetComponent<CloseableWindow>().RemoveFromStack();

            CloseAllWindows();
            GuiManager.instance.CloseLeft();
        }
    }

    public void ShowReport()
    {
        // Each Show method closes the other child windows first, so that only one is open.
        CloseAllWindows();
        m_ReportWindow = RaportWindow.Show(BehaviourSingleton<SceneGui>.instance.transform, m_ReportPrefab.gameObject);

        WorktableTutorial.instance.DisableStep(WorktableTutorial.Steps.Report);
        WorktableTutorial.instance.EnableStep(WorktableTutorial.Steps.ReportNpc);
    }

    public void ShowBlackmail()
    {
        CloseAllWindows();
        m_BlackmailWindow = BlackmailWindow.Show(BehaviourSingleton<SceneGui>.instance.transform, m_BlackmailPrefab.gameObject);
    }

    public void ShowCharacteristics()
    {
        CloseAllWindows();
        m_CharacteristicWindow = CharacteristicsWindow.Show(BehaviourSingleton<SceneGui>.instance.transform, m_CharacteristicsPrefab.gameObject);
    }

    void CloseAllWindows()
    {
        // Fields are cleared after closing so that Update re-enables the buttons; Unity's implicit
        // null check also treats destroyed windows as absent.
        if (m_ReportWindow)
        {
            m_ReportWindow.GetComponent<RaportWindow>().Close(false);
            m_ReportWindow = null;
        }
        if (m_BlackmailWindow)
        {
            m_BlackmailWindow.GetComponent<BlackmailWindow>().Close(false);
            m_BlackmailWindow = null;
        }
        if (m_CharacteristicWindow)
        {
            m_CharacteristicWindow.GetComponent<CharacteristicsWindow>().Close();
            m_CharacteristicWindow = null;
        }
    }

    void Update()
    {
        m_CharacteristicButton.interactable = m_CharacteristicWindow == null || !m_CharacteristicWindow.activeSelf;
        m_ReportButton.interactable = m_ReportWindow == null || !m_ReportWindow.activeSelf;
        m_BlackmailButton.interactable = m_BlackmailWindow == null || !m_BlackmailWindow.activeSelf;

        // The right bumper toggles the visibility of the shared Book singleton.
        if (InputService.action.RightBumper.WasPressed)
        {
            BehaviourSingleton<Book>.instance.Show(!BehaviourSingleton<Book>.instance.Shown);
        }
    }
}
