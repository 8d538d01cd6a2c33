/*
 * Lets the gamepad adjust a Slider while its parent GamepadSelectable is GuiManager's current
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;


[RequireComponent(typeof(Slider))]
public class GamepadSlider : MonoBehaviour
{
    private Slider m_Slider;
    private GamepadSelectable m_Selectable;
    bool m_IsStick;

    void Start()
    {
        m_Slider = GetComponent<Slider>();
        m_Selectable = GetComponentInParent<GamepadSelectable>();
    }

    void Update()
    {
        if (InputService.IsGamepad() && GuiManager.instance.CurrentSelectable == m_Selectable)
        {
            if (InputService.action.LeftStick.WasPressed || InputService.action.DPad.WasPressed)
                m_IsStick = true;
            if (InputService.action.LeftStick.WasReleased || InputService.action.DPad.WasReleased)
                m_IsStick = false;

            // A stick held past 0.2 changes the value by 1 every frame, so holding right for 30
            // frames adds 30 within the Slider's range. A D-pad press clears m_IsStick after one
            // step, so each press moves the value by exactly 1.
            if (m_IsStick && InputService.action.LeftStickLeft > 0.2f)
                m_Slider.value -= 1;
            if (m_IsStick && InputService.action.DPadLeft > 0.2f)
            {
                m_Slider.value -= 1;
                m_IsStick = false;
            }

            if (m_IsStick && InputService.action.LeftStickRight > 0.2f)
                m_Slider.value += 1;
            if (m_IsStick && InputService.action.DPadRight > 0.2f)
            {
                m_Slider.value += 1;
                m_IsStick = false;
            }
        }
    }
}
