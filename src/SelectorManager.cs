/*
 * Lets the left stick step through a row of buttons passed to AddButtons, wrapping at both ends
 * and skipping buttons that are not interactable; Action1 clicks the current button. Update does
 * nothing until a list is set, and stops again after ClearButtons.
 */
using System.Collections.Generic;
using Controller;
using UnityEngine;
using UnityEngine.UI;

public class SelectorManager : BehaviourSingleton<SelectorManager>
{
    /// <summary>
    /// Latch that allows one step per stick push: it is cleared after a move and set again only
    /// once the stick returns to rest.
    /// </summary>
    private bool m_Selected = true;
    private List<Button> m_Buttons;
    private int m_CurrentId;

    void Start ()
    {
        m_Buttons = null;
    }

    void Update ()
    {
        if (m_Buttons == null)
            return;

        if (m_Selected && InputService.action.LeftStickX < -0.5f)
        {

            // With one or no interactable button there is nowhere to move, and the do loop below
            // needs another interactable button to stop on.
            int active_buttons = m_Buttons.FindAll((b) => b.interactable == true).Count;
            if (active_buttons <= 1)
            {
                return;
            }

            m_Selected = false;
            Deselect();

            // Steps left with wrap-around: with four buttons, index 0 goes to 3, or to 2 if button
            // 3 is not interactable.
            do
            {
                if (m_CurrentId <= 0)
                {
                    m_CurrentId = m_Buttons.Count - 1;
                }
                else
                {
                    m_CurrentId--;
                }
            }
            while (m_Buttons[m_CurrentId].interactable == false);

            Select();
        }
        else if (m_Selected && (InputService.action.LeftStickX > 0.5f))
        {

            int active_buttons = m_Buttons.FindAll((b) => b.interactable == true).Count;
            if (active_buttons <= 1)
            {
                return;
            }


            m_Selected = false;
            Deselect();

            do
            {
                if (m_CurrentId >= m_Buttons.Count - 1)
                {
                    m_CurrentId = 0;
                }
                else
                {
                    m_CurrentId++;
                }

            }
            while (m_Buttons[m_CurrentId].interactable == false);
            
            Select();
        }
        else if (!InputService.action.LeftStickX)
        {
            m_Selected = true;
        }
        // Invokes the current button's onClick directly, whether or not the stick moved this
        // frame.
        if (InputService.action.Action1.WasPressed)
        {
            m_Buttons[m_CurrentId].onClick.Invoke();
        }
    }

    /// <summary>
    /// Replaces the list and starts at index 0, highlighting that first button only if it is
    /// interactable; the list must not be empty.
    /// </summary>
    public void AddButtons(List<Button> _buttons)
    {
        m_Buttons = _buttons;
        m_CurrentId = 0;

        if (m_Buttons[m_CurrentId].interactable)
        {
          m_Buttons[m_CurrentId].Select();
          if (m_Buttons[m_CurrentId].GetComponent<Outline>())
          {
            m_Buttons[m_CurrentId].GetComponent<Outline>().enabled = true;
          }
        }
    }
    private void Select()
    {
        m_Buttons[m_CurrentId].Select();
        if (m_Buttons[m_CurrentId].GetComponent<Outline>())
        {
            m_Buttons[m_CurrentId].GetComponent<Outline>().enabled = true;
        }
    }
    private void Deselect()
    {
        if (m_Buttons[m_CurrentId].GetComponent<Outline>())
        {
            m_Buttons[m_CurrentId].GetComponent<Outline>().enabled = false;
        }
    }

    public void ClearButtons()
    {
        m_Buttons = null;
    }

    public bool IsActive()
    {
        return m_Buttons != null;
    }
}
