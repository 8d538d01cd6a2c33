/*
 * Slide-in notification panel that queues directives, quests and plain text messages and shows
 * them one at a time. Popup keeps three queues and a four-state cycle: Hidden, Show (sliding in),
 * Visible (timed), Hide (fading out). Show passes the next item to every PopupView child, and only
 * the view whose type matches activates itself. Popup then sizes itself to that view and slides
 * down by its height. Queueing a new item calls Hide, so a visible popup is cut short and the
 * queue moves on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Payload for CommonPopup: the message text and an optional action run on click.
/// </summary>
public class CommonPopupData
{
    public string Text;
    public System.Action ClickAction;
}

public class CommonPopup : PopupView
{
    public Text m_Text;
    private System.Action m_ClickAction;

    public override void OnShown()
    {
    }

    public override void OnMouseDown()
    {
        if (m_ClickAction != null) m_ClickAction();
    }

    public override void OnNewEvent(object o)
    {
        // Any other payload hides this view, so only the view matching the payload's type stays
        // active.
        if(o is CommonPopupData)
        {
            gameObject.SetActive(true);
            var popupData = o as CommonPopupData;
            m_Text.text = popupData.Text;
            m_ClickAction = popupData.ClickAction;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

public class DirectivePopup : PopupView
{
    private Directive m_Directive;

    public override void OnMouseDown()
    {
        if (m_Directive != null)
        {
            BehaviourSingleton<Book>.instance.OpenDirectivesPage();
        }
    }

    public override void OnNewEvent(object o)
    {
        if (o is Directive)
        {
            gameObject.SetActive(true);
            m_Directive = o as Directive;
        }
        else
        {
            m_Directive = null;
            gameObject.SetActive(false);
        }
    }

    public override void OnShown()
    {
    }
}

/// <summary>
/// Base for popup views: each receives every queued payload in OnNewEvent and decides whether to
/// show itself.
/// </summary>
public abstract class PopupView : MonoBehaviour
{
    public abstract void OnShown();
    public abstract void OnMouseDown();
    public abstract void OnNewEvent(object o);

    public Vector2 size
    {
        get
        {
            // Popup sizes itself to this view's sizeDelta before sliding.
            return GetComponent<RectTransform>().sizeDelta;
        }
    }
}

public class Popup : BehaviourSingleton<Popup>, IPointerDownHandler
{
    enum State 
    {
        Hidden,
        Show,
        Visible,
        Hide,
    }

    private Vector3 m_InitalPos;
    private State m_State = State.Hidden;
    private float m_Timer;
    private List<Quest> m_Quests = new List<Quest>();
    private List<Directive> m_Directives = new List<Directive>();
    private List<CommonPopupData> m_Common = new List<CommonPopupData>();
    public Toggle m_Toggle;

    public float m_Speed = 0.1f;
    public float m_FadeTime = 0.5f;
    public float m_VisibleTime = 15;

    private void Start()
    {
        // New directives and new mail are added to the queues through these events.
        BehaviourSingleton<Directives>.instance.DirectivePublishedEvent += AddDirective;
        BehaviourSingleton<MailboxController>.instance.OnNewMail += NewMail;
        m_InitalPos = transform.localPosition;
        // Passing true also reaches inactive views, so every view starts hidden.
        foreach (var view in GetComponentsInChildren<PopupView>(true))
        {
            view.gameObject.SetActive(false);
        }
    }

    private void AddDirective(Directive dir)
    {
        // Only directives that are not yet active are queued.
        if (!dir.active)
        {
            m_Directives.Add(dir);
            Hide();
        }
    }

    private void NewMail()
    {
        // The click action hides the popup.
        AddCommon(LC.T("$5163", false), () => Hide());
    }

    public void AddCommon(string text, System.Action clickAction)
    {
        m_Common.Add(new CommonPopupData { Text = text, ClickAction = clickAction });
        Hide();
    }

    private void Show(object o)
    {
        var views = GetComponentsInChildren<PopupView>(true);
        foreach (var view in views)
        {
            view.OnNewEvent(o);
        }
        var rectTransform = GetComponent<RectTransform>();
        // Without the true flag, only active children are found, so this returns the view that
        // accepted the payload above.
        var shownView = GetComponentInChildren<PopupView>();
        rectTransform.sizeDelta = shownView.size;
        Vector3 p = transform.localPosition;
        // The slide target sits one popup height below the resting position.
        p.y -= rectTransform.sizeDelta.y;
        m_State = State.Show;
        StartCoroutine(Actions.SmoothDamp(transform, p, m_Speed, () => 
        {
            m_State = State.Visible;
            m_Timer = m_VisibleTime;
            shownView.OnShown();
        }));
    }

    public void Hide()
    {
        // Hide only acts on a fully visible popup; during slide-in, fade-out or while hidden it
        // does nothing.
        if (m_State != State.Visible)
        {
            return;
        }

        m_State = State.Hide;
        StartCoroutine(Actions.SetAlpha(gameObject, 1, 0, 1, () =>
        {
            m_State = State.Hidden;
            // Once faded, the panel goes back to its resting position and child alphas are
            // restored to 1 for the next popup.
            transform.localPosition = m_InitalPos;
            foreach (var canvasRenderer in GetComponentsInChildren<CanvasRenderer>())
            {
                canvasRenderer.SetAlpha(1);
            }
        }));
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        Hide();
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Only a left click runs the view's own click behaviour; any button starts the hide.
            GetComponentInChildren<PopupView>().OnMouseDown();
        }
    }

    private void Update()
    {
        if (m_State == State.Visible)
        {
            if (m_Timer <= 0)
            {
                Hide();
            }
            else
            {
                // Counts down with scaled delta time; with the default m_VisibleTime of 15, a
                // popup stays about 15 seconds unless hidden earlier.
                m_Timer -= Time.deltaTime;
            }
        }
        if (m_State == State.Hidden)
        {
            // Queue priority: directives first, then quests, then common messages; one item is
            // shown per cycle.
            if (m_Directives.Count > 0)
            {
                Show(m_Directives[0]);
                m_Directives.RemoveAt(0);
            }
            else if (m_Quests.Count > 0)
            {
                Show(m_Quests[0]);
                m_Quests.RemoveAt(0);
            }
            else if (m_Common.Count > 0)
            {
                Show(m_Common[0]);
                m_Common.RemoveAt(0);
            }
        }
    }
}

public class QuestPopup : PopupView
{
    public Text m_NewQuestTitle;
    public Text m_CompleteQuestTitle;
    public Text m_ExpiredQuestTitle;
    public Text m_QuestText;
    public Image m_GiverImage;

    private Quest m_Quest;
    public Toggle m_Toggle;

    public override void OnNewEvent(object o)
    {
        if(o is Quest)
        {
            this.gameObject.SetActive(true);
            this.m_Quest = o as Quest;
            // The new-quest title shows for an active, incomplete quest and the complete title for
            // a completed one.
            this.m_NewQuestTitle.gameObject.SetActive(m_Quest.active && !m_Quest.complete);
            this.m_CompleteQuestTitle.gameObject.SetActive(m_Quest.complete);
            // An empty Header falls back to the quest description.
            this.m_QuestText.text = m_Quest.Header.Length != 0 ? m_Quest.Header : m_Quest.Description;
            if (m_Quest.Giver)
            {
                this.m_GiverImage.sprite = m_Quest.Giver.Photo;
            }
        }
        else
        {
            this.m_Quest = null;
            this.gameObject.SetActive(false);
        }
    }

    public override void OnShown()
    {
    }

    public override void OnMouseDown()
    {
        if(this.m_Quest != null)
        {
            m_Toggle.isOn = true;
            BehaviourSingleton<Book>.instance.OpenQuestsPage();
        }
    }
}
