/*
 * Shows a stack of mailbox pages that the player can cycle through, with a newspaper image whose
 * sprite is saved and restored by name. Start records each page's resting position and wires its
 * button to SetIndex. From then on SetIndex and Refresh only change target positions, and Update
 * eases every page toward its target each frame. Update also reads the triggers to step left or
 * right and tracks a gamepad button sequence that presses a hidden button. Show pauses the
 * TimeManager and OnDisable unpauses it; OnDisable also returns the stack to page 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class MailboxWindow : BaseBehaviour, SaveLoadHandler
{
    public GameObject[] Pages;
    public Image NewspaperImage;
    public string NewspaperSpritesPath;
    private int m_CurrentIndex;
    private int m_LastCurrentIndex = 1;
    private Vector3[] InitPositions;
    private Vector3[] Positions;
    public float Speed = 0.2f;
    public WindowOutline m_WindowOutline;
    private bool m_LeftTriggerPressed;
    private bool m_RightTriggerPressed;

    [SerializeField] private Button m_NoMansSpyButton;

    /// <summary>
    /// Progress through the four-step gamepad sequence; slot n becomes true only after slots 0 to
    /// n-1 are set.
    /// </summary>
    private bool[] m_Combo = new bool[4];

    private void Start()
    {
        InitPositions = new Vector3[Pages.Length];
        Positions = new Vector3[Pages.Length];
        for (int i = 0; i < Positions.Length; i++)
        {
            InitPositions[i] = Pages[i].transform.localPosition;
            Positions[i] = Pages[i].transform.localPosition;
            // The for-loop variable is shared by every lambda, so each listener captures its own
            // copy; without it every button would call SetIndex(Pages.Length).
            int idx = i;
            Pages[i].GetComponentInChildren<Button>().onClick.AddListener(() => { SetIndex(idx); });
        }
        Refresh();
    }

    private void OnDisable()
    {
        // SetIndex(0) while already on page 0 would flip that page, so the call is only made when
        // another page is in front.
        if (m_CurrentIndex != 0)
        {
            SetIndex(0);
        }
        Pages[m_CurrentIndex].GetComponentInChildren<MailboxPage>().ForceFlipToFaceSide();
        BehaviourSingleton<TimeManager>.instance.Pause(false);
    }

    private void Update()
    {
        for (int i = 0; i < Pages.Length; i++)
        {
            // Uses unscaled delta time, so pages keep moving whatever Time.timeScale is set to.
            Vector3 smoothDampVelocity = Vector3.zero;
            Pages[i].transform.localPosition = Vector3.SmoothDamp(Pages[i].transform.localPosition, Positions[i], ref smoothDampVelocity, Speed, Mathf.Infinity, Time.unscaledDeltaTime);
        }

        // The pressed flags latch each trigger until it is released, so holding a trigger moves
        // one page, not one page per frame; the else-if chain handles at most one press or release
        // per frame.
        if (!m_LeftTriggerPressed && InputService.action.LeftTrigger.WasPressed)
        {
            m_LeftTriggerPressed = true;
            Left();
        }
        else if (!m_RightTriggerPressed && InputService.action.RightTrigger.WasPressed)
        {
            m_RightTriggerPressed = true;
            Right();
        }
        else if (m_LeftTriggerPressed && InputService.action.LeftTrigger.WasReleased)
        {
            m_LeftTriggerPressed = false;
        }
        else if (m_RightTriggerPressed && InputService.action.RightTrigger.WasReleased)
        {
            m_RightTriggerPressed = false;
        }

        if (InputService.IsGamepad())
        {
            if (InControl.InputManager.ActiveDevice.AnyButtonWasReleased ||
                InputService.action.DPad.WasPressed)
            {
                CheckCombo();
            }
        }
        else
        {
            // Any non-gamepad input resets the sequence, so it must be entered entirely on a
            // gamepad.
            ClearCombo();
        }
    }

    private void ClearCombo()
    {
        for (int i = 0; i < m_Combo.Length; i++)
        {
            m_Combo[i] = false;
        }
    }

    private void CheckCombo()
    {
        // Releasing the d-pad after pressing right would otherwise fall through to ClearCombo and
        // reset progress.
        if (InputService.action.DPad.WasReleased)
        {
            return;
        }

        // Sequence: release Action3, push DPadRight past 0.2, release Action4, push DPadRight past
        // 0.2 again. Any other checked input in between hits the final else and starts over.
        if (!m_Combo[0] && InputService.action.Action3.WasReleased) m_Combo[0] = true;
        else if (m_Combo[0] && !m_Combo[1] && InputService.action.DPadRight.Value > 0.2) m_Combo[1] = true;
        else if (m_Combo[0] && m_Combo[1] && !m_Combo[2] && InputService.action.Action4.WasReleased) m_Combo[2] = true;
        else if (m_Combo[0] && m_Combo[1] && m_Combo[2] && !m_Combo[3] && InputService.action.DPadRight.Value > 0.2)
        {
            m_Combo[3] = true;
            // The button's onClick runs only if the button is currently active and enabled; the
            // sequence is completed either way.
            if (m_NoMansSpyButton.isActiveAndEnabled)
            {
                m_NoMansSpyButton.onClick.Invoke();
            }
        }
        else
        {
            ClearCombo();
        }
    }

    public void Show()
    {
        GuiManager.instance.FocusCenter(m_WindowOutline);
        gameObject.SetActive(true);
        GetComponent<CloseableWindow>().AddToStack();
        BehaviourSingleton<MailboxController>.instance.OnMailWindowOpened.Invoke();
        BehaviourSingleton<TimeManager>.instance.Pause(true);
        StartCoroutine(SelectPage());
    }

    private System.Collections.IEnumerator SelectPage()
    {
        // yield return null resumes on the next frame, so selection happens one frame after the
        // window is activated.
        yield return null;
        Pages[m_CurrentIndex].GetComponentInChildren<Button>().Select();
    }

    public void Close()
    {
        GuiManager.instance.CloseMiddle();
        gameObject.SetActive(false);
        GetComponent<CloseableWindow>().RemoveFromStack();
    }

    public void Left()
    {
        SetIndex(FindNextIndex(Direction:-1));
    }

    public void Right()
    {
        SetIndex(FindNextIndex(Direction: 1));
    }

    /// <summary>
    /// Walks from the current page in Direction, wrapping past either end, and returns the first
    /// page whose GameObject is active. If no other page is active it returns the current index,
    /// and SetIndex then flips that page. Example: 3 pages, current 1, page 2 inactive, Direction
    /// 1: i=2 is skipped, i=3 wraps to 0, and 0 is returned.
    /// </summary>
    private int FindNextIndex(int Direction)
    {
        int res = m_CurrentIndex;
        for (int i = m_CurrentIndex + Direction; i != m_CurrentIndex; i += Direction)
        {                
            // Setting i to Length (or -1) lets the loop's own i += Direction land on the last (or
            // first) page.
            if (i < 0)
            {
                i = Pages.Length;
            }
            else if (i >= Pages.Length)
            {
                i = -1;
            }         
            else if (Pages[i].activeSelf)
            {
                res = i;
                break;
            }
        }
        return res;
    }

    public void SetIndex(int index)
    {
        // Choosing the page that is already in front turns it over instead of moving it.
        if (m_CurrentIndex == index)
        {
            Pages[index].GetComponentInChildren<MailboxPage>().Flip();
        }
        else
        {
            m_CurrentIndex = index;
            Refresh();
        }
    }

    private void Refresh()
    {
        // Clamping keeps an out-of-range index from a caller from indexing past Pages.
        m_CurrentIndex = Mathf.Clamp(m_CurrentIndex, 0, Pages.Length - 1);

        for (int i = 0; i < Positions.Length; i++)
        {
            Positions[i] = InitPositions[i];
        }

        // Last sibling draws on top of the other pages.
        Pages[m_CurrentIndex].transform.SetAsLastSibling();
        // The front page's target is the local origin; every other page goes back to its resting
        // position recorded in Start.
        Positions[m_CurrentIndex] = Vector3.zero;
        BehaviourSingleton<MailboxController>.instance.OnPageViewed.Invoke(Pages[m_CurrentIndex].name, true);
        Pages[m_CurrentIndex].GetComponentInChildren<Button>().Select();
    }

    void SaveLoadHandler.OnLoad(Queue<object> data)
    {
        // OnLoad must dequeue exactly what OnSave enqueued, one sprite name, in the same order.
        var spriteName = (string)data.Dequeue();
        var sprites = Resources.LoadAll<Sprite>(NewspaperSpritesPath);
        // The saved name is matched against every sprite under NewspaperSpritesPath; if none
        // matches, FirstOrDefault returns null and the override is cleared.
        NewspaperImage.overrideSprite = sprites.FirstOrDefault((s) => s.name == spriteName);
    }

    void SaveLoadHandler.OnSave(Queue<object> data)
    {
        data.Enqueue(NewspaperImage.overrideSprite.name);
    }

    string SaveLoadHandler.HandlerID()
    {
        return SaveLoadManager.GetUID(gameObject);
    }
}
