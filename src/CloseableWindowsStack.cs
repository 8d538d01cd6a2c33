/*
 * Tracks open closeable windows in opening order, treating the last one added as the top. Closing
 * means invoking a window's OnEscape, so each window decides how it actually closes. The static
 * DontClose flag blocks CloseTopWindow but not CloseAllWindows.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CloseableWindowsStack : BehaviourSingleton<CloseableWindowsStack>
{
    public static bool DontClose = false;

    List<CloseableWindow> m_Windows = new List<CloseableWindow>();

    public void Add(CloseableWindow window)
    {
        m_Windows.Add(window);
    }

    public List<CloseableWindow> GetAllWindows()
    {
        // Returns the live list, not a copy.
        return m_Windows;
    }

    public void Remove(CloseableWindow window)
    {
        if (!IsEmpty())
            m_Windows.RemoveAll(w => w == window);
    }

    public CloseableWindow GetTopWindow()
    {
        if (!IsEmpty())
            return m_Windows[m_Windows.Count - 1];

        return null;
    }

    // it closes only one window
    public bool CloseTopWindow()
    {
        if (DontClose)
            return false;

        bool hasWindow = !IsEmpty();
        if (hasWindow)
            m_Windows[m_Windows.Count - 1].OnEscape.Invoke();

        return hasWindow;
    }

    public void CloseAllWindows()
    {
        // Iterates over a copy because OnEscape handlers may call RemoveFromStack and change
        // m_Windows mid-loop.
        var windows = new List<CloseableWindow>(m_Windows);

        windows.Modify(w =>
        {
            w.OnEscape.Invoke();
        });
    }

    public bool IsEmpty()
    {
        return m_Windows.Count == 0;
    }
}
