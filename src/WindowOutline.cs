/*
 * Shows a window's outline object in gamepad mode and closes the window from the gamepad.
 */
using System;
using UnityEngine;

public class WindowOutline : MonoBehaviour
{
    public GameObject Outline;
    public bool IsModal;
    public bool NeedSave;
    public WindowOutline ParentOutline;

    /// <summary>
    /// Starts with an empty handler, so raising the event with no subscribers does not throw.
    /// </summary>
    public event Action OnGamepadClose = () => { };

    public void Show()
    {
        if (Outline && InputService.IsGamepad())
        {
            Outline.SetActive(true);
        }
    }

    public void Hide()
    {
        if (Outline)
        {
            Outline.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the outline and runs the window's OnEscape only when a CloseableWindow is attached;
    /// OnGamepadClose is raised in either case.
    /// </summary>
    public void GamepadClose()
    {
        var window = GetComponent<CloseableWindow>();
        if (window != null)
        {
            if (Outline)
            {
                Outline.SetActive(false);
            }
            window.OnEscape.Invoke();
        }

        OnGamepadClose();
    }
}
