/*
 * Marks a UI element as a gamepad navigation target. It registers with GuiManager while enabled
 * and relays Select and Deselect calls to OnSelectionChanged listeners such as GamepadGuide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


public class GamepadSelectable :  MonoBehaviour, IEventSystemHandler
{
    public int m_Layer;
    public GuiManager.FocusState m_FocusState;
    public bool m_ChangeFocus = true;
    public bool m_IncLayer;
    public bool m_DecLayer;
    public bool m_Closable;
    public bool m_ChangeLayerByStick;
    public bool m_CrutchSelect;
    public bool m_EpicButton;
    public bool m_ClickOnSelect;
    public Selectable m_Selectable;

    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event Action<bool> OnSelectionChanged = (b) => { };

    public void Select()
    {
        OnSelectionChanged(true);
    }

    public void Deselect()
    {
        OnSelectionChanged(false);
    }

    void OnEnable()
    {
        if (GuiManager.instance)
            GuiManager.instance.AddSelectable(this);
    }

    void OnDisable()
    {
        if (GuiManager.instance)
            GuiManager.instance.RemoveSelectable(this);
    }
}
