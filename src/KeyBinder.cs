/*
 * Drives a UI button that rebinds one action. A click puts this binder in the shared static lock
 * and shows a prompt; OnGUI then takes the next key or mouse event, hands it to KB and releases
 * the lock, and the label is refreshed from KB on later GUI events. Only one binder can wait at a
 * time, and while one waits, each active binder disables its button and sets
 * CloseableWindowsStack.DontClose.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class KeyBinder : MonoBehaviour
{
    public KB.KeyTypes Type;
    public KB.InputType InputType;
    
    private Button m_Button;
    private Text m_Text;
    
    private static KeyBinder m_Lock;
    private static string PressButton = "$13644";

    private void Start()
    {
        m_Button = GetComponent<Button>();
        m_Text = GetComponentInChildren<Text>();
        
        m_Button.onClick.AddListener(RebindKey);
        m_Text.text = KB.KC(Type).ToString();
    }

    private void OnGUI()
    {
        if (m_Lock == this)
        {
            if (Event.current.isKey)
            {
                // Any key event ends the wait, even for a mouse binder, which then binds nothing.
                // Escape cancels without binding, and a mouse event likewise ends a keyboard
                // binder's wait without binding.
                m_Lock = null;
                if (Event.current.keyCode == KeyCode.Escape)
                    return;
                if (InputType == KB.InputType.Keyboard)
                    KB.BindKey(Type, Event.current.keyCode);
            }
            else if (Event.current.isMouse)
            {
                m_Lock = null;
                if (InputType == KB.InputType.Mouse)
                    KB.BindMouse(Type, Event.current.button);
            }
        }
        else
            m_Text.text = KB.KC(Type).ToString();
    }

    private void OnDisable()
    {
        // Clears the lock whichever binder holds it, so disabling any binder cancels a pending
        // rebind elsewhere.
        m_Lock = null;
        m_Button.interactable = true;
        CloseableWindowsStack.DontClose = false;
    }

    private void LateUpdate()
    {
        // Buttons are re-enabled only after every key and mouse button is released, including the
        // input that ended the rebind.
        if (!Input.anyKey)
        {
            m_Button.interactable = m_Lock == null;
            CloseableWindowsStack.DontClose = m_Lock != null;
        }
    }
    
    private void RebindKey()
    {
        m_Text.text = LC.T(PressButton, false);
        m_Lock = this;
    }
}
