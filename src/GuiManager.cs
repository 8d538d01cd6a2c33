/*
 * Gamepad focus over the windows. Each Focus* call puts a window outline on top of m_Closeable
 * for one screen area; the top window has the focus, and only its selectables on the current layer
 * can be selected. A covered window keeps its layer (IncLayer calls made just before the next Focus*,
 * in its frame or the one before, count for the new window; older ones raised the window's own)
 * and, when saved, its selection; both come back when the windows above it close. The pad moves
 * the selection by position, Action1 clicks, Action2 on an m_Closable selectable closes its window,
 * and left/right past the edge moves to the window of the next area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Yarn.Unity.Example;

public class GuiManager : MonoBehaviour
{
    public enum FocusState
    {
        Left,
        Middle,
        Right
    }

    class Window
    {
        public WindowOutline Outline;
        public FocusState State;
        public int Layer;
        public GamepadSelectable Saved;
    }

    public static GuiManager instance { get; private set; }

    public Stack<WindowOutline> m_Closeable = new Stack<WindowOutline>();

    readonly List<Window> m_Windows = new List<Window>();
    readonly List<GamepadSelectable> m_Selectables = new List<GamepadSelectable>();
    int m_Layer;
    int m_PendingLayers;
    int m_IncFrame = -2;

    public GamepadSelectable CurrentSelectable { get; private set; }

    void Awake()
    {
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        m_Selectables.AddRange(FindObjectsOfType<GamepadSelectable>());
    }

    public void FocusCenter(WindowOutline outline, bool save = false, bool force = false)
    {
        Focus(outline, FocusState.Middle, save, force);
    }

    public void FocusCenter(ExampleDialogueUI dialogue, bool save, bool force)
    {
        Focus(OutlineOf(dialogue), FocusState.Middle, save, force);
    }

    public void FocusLeft(WindowOutline outline, bool save, bool force)
    {
        Focus(outline, FocusState.Left, save, force);
    }

    public void FocusRight(WindowOutline outline, bool save, bool force)
    {
        Focus(outline, FocusState.Right, save, force);
    }

    public void CloseMiddle(WindowOutline outline = null)
    {
        Close(outline ? m_Windows.LastOrDefault(w => w.Outline == outline) : Last(FocusState.Middle));
    }

    public void CloseMiddle(ExampleDialogueUI dialogue)
    {
        CloseMiddle(OutlineOf(dialogue));
    }

    public void CloseLeft()
    {
        Close(Last(FocusState.Left));
    }

    public void CloseRight(bool all = false)
    {
        do
            Close(Last(FocusState.Right));
        while (all && Last(FocusState.Right) != null);
    }

    public void IncLayer()
    {
        m_Layer++;
        m_PendingLayers = Fresh() ? m_PendingLayers + 1 : 1;
        m_IncFrame = Time.frameCount;
    }

    public void DecLayer()
    {
        m_Layer = Math.Max(0, m_Layer - 1);
        m_PendingLayers = Math.Max(0, m_PendingLayers - 1);
    }

    public void ClearCurrent()
    {
        Select(null);
    }

    public void ClearCloseables()
    {
        m_Windows.ForEach(w => { if (w.Outline) w.Outline.Hide(); });
        m_Windows.Clear();
        Restore();
    }

    // save: remember the selection of the window being covered; force: select the first item even
    // if the current one could stay.
    public void SelectFirst(FocusState state, bool save = false, bool force = false)
    {
        var window = Last(state);
        if (window == null)
            return;
        if (window != m_Windows.Last())
            Raise(window, save);
        if (force || !IsValid(CurrentSelectable))
            Select(First());
    }

    public bool IsActivated()
    {
        return m_Windows.Any(w => w.Outline);
    }

    public bool IsModalOpenned()
    {
        return m_Windows.Any(w => w.Outline && w.Outline.IsModal);
    }

    public bool IsClear(FocusState state)
    {
        return !m_Windows.Any(w => w.Outline && w.State == state);
    }

    public Component GetCurrent()
    {
        return CurrentSelectable;
    }

    public void AddSelectable(GamepadSelectable selectable)
    {
        if (!m_Selectables.Contains(selectable))
            m_Selectables.Add(selectable);
    }

    public void RemoveSelectable(GamepadSelectable selectable)
    {
        m_Selectables.Remove(selectable);
        if (selectable == CurrentSelectable)
            Select(null);
    }

    void Update()
    {
        if (m_Windows.RemoveAll(w => !w.Outline) > 0)
            Restore();
        if (m_Windows.Count == 0)
            return;
        if (!IsValid(CurrentSelectable))
            Select(First());
        if (!InputService.IsGamepad())
            return;

        var action = InputService.action;
        var dir = action.DPadUp.WasPressed || action.LeftStickUp.WasPressed ? Vector2.up
            : action.DPadDown.WasPressed || action.LeftStickDown.WasPressed ? Vector2.down
            : action.DPadLeft.WasPressed || action.LeftStickLeft.WasPressed ? Vector2.left
            : action.DPadRight.WasPressed || action.LeftStickRight.WasPressed ? Vector2.right : Vector2.zero;
        if (dir != Vector2.zero)
            Move(dir);

        var current = CurrentSelectable;
        if (!current)
            return;
        var pad = current.GetComponent<IGamepadSelectable>();
        if (action.Action1.WasPressed)
        {
            if (current.m_IncLayer)
                IncLayer();
            if (current.m_DecLayer)
                DecLayer();
            if (pad != null)
                pad.OnAction1();
            else
                Click(current);
        }
        if (pad != null)
        {
            if (action.Action2.WasPressed)
                pad.OnAction2();
            if (action.Action3.WasPressed)
                pad.OnAction3();
            if (action.Action4.WasPressed)
                pad.OnAction4();
        }
        if (action.Action2.WasPressed && current.m_Closable)
        {
            var outline = current.GetComponentInParent<WindowOutline>();
            if (outline)
                outline.GamepadClose();
        }
    }

    // Picks the nearest selectable within 60 degrees of the direction.
    void Move(Vector2 dir)
    {
        var current = CurrentSelectable;
        Vector2 from = current ? current.transform.position : Vector3.zero;
        var next = current ? m_Selectables.Where(s => s != current && IsValid(s) && Vector2.Dot(((Vector2)s.transform.position - from).normalized, dir) > 0.5f)
            .OrderBy(s => ((Vector2)s.transform.position - from).sqrMagnitude).FirstOrDefault() : null;
        if (next)
        {
            Select(next);
            if (next.m_ClickOnSelect)
                Click(next);
        }
        else if (dir.x != 0 && (!current || current.m_ChangeFocus))
        {
            var state = m_Windows.Last().State;
            var window = Enumerable.Reverse(m_Windows).Where(w => (w.State - state) * dir.x > 0).OrderBy(w => Math.Abs(w.State - state)).FirstOrDefault();
            if (window != null)
                Raise(window, true);
        }
    }

    void Focus(WindowOutline outline, FocusState state, bool save, bool force)
    {
        if (!outline)
            return;
        Cover(save);
        m_Windows.Add(new Window { Outline = outline, State = state });
        Sync();
        outline.Show();
        if (force || !IsValid(CurrentSelectable))
            Select(First());
    }

    void Cover(bool save)
    {
        var top = m_Windows.LastOrDefault();
        if (top != null)
        {
            top.Layer = m_Layer - (Fresh() ? m_PendingLayers : 0);
            top.Saved = save || top.Outline && top.Outline.NeedSave ? CurrentSelectable : null;
            if (top.Outline)
                top.Outline.Hide();
        }
        m_PendingLayers = 0;
    }

    void Raise(Window window, bool save)
    {
        Cover(save);
        m_Windows.Remove(window);
        m_Windows.Add(window);
        Restore();
    }

    void Close(Window window)
    {
        if (window == null)
            return;
        var top = window == m_Windows.Last();
        m_Windows.Remove(window);
        if (window.Outline)
            window.Outline.Hide();
        if (top)
            Restore();
        else
            Sync();
    }

    // Gives the focus back to the top window, with the layer and selection it had when covered.
    void Restore()
    {
        Sync();
        m_PendingLayers = 0;
        var top = m_Windows.LastOrDefault();
        m_Layer = top != null ? top.Layer : 0;
        if (top != null && top.Outline)
            top.Outline.Show();
        Select(top != null && IsValid(top.Saved) ? top.Saved : First());
    }

    void Sync()
    {
        m_Closeable = new Stack<WindowOutline>(m_Windows.Select(w => w.Outline));
    }

    bool Fresh()
    {
        return Time.frameCount - m_IncFrame <= 1;
    }

    Window Last(FocusState state)
    {
        return m_Windows.LastOrDefault(w => w.State == state);
    }

    bool IsValid(GamepadSelectable selectable)
    {
        var top = m_Windows.LastOrDefault();
        return selectable && selectable.isActiveAndEnabled && selectable.m_Layer == m_Layer
            && top != null && top.Outline && selectable.transform.IsChildOf(top.Outline.transform);
    }

    GamepadSelectable First()
    {
        return m_Selectables.Where(IsValid).OrderByDescending(s => s.transform.position.y).ThenBy(s => s.transform.position.x).FirstOrDefault();
    }

    void Select(GamepadSelectable selectable)
    {
        var old = CurrentSelectable;
        if (ReferenceEquals(old, selectable))
            return;
        CurrentSelectable = selectable;
        if (old)
        {
            old.Deselect();
            var pad = old.GetComponent<IGamepadSelectable>();
            if (pad != null)
                pad.OnGamepadDeselect();
        }
        if (selectable)
        {
            selectable.Select();
            var pad = selectable.GetComponent<IGamepadSelectable>();
            if (pad != null)
                pad.OnGamepadSelect();
            if (selectable.m_Selectable && InputService.IsGamepad())
                selectable.m_Selectable.Select();
        }
    }

    static void Click(GamepadSelectable selectable)
    {
        var target = selectable.m_Selectable ? selectable.m_Selectable.gameObject : selectable.gameObject;
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    static WindowOutline OutlineOf(ExampleDialogueUI dialogue)
    {
        var outline = dialogue.GetComponent<WindowOutline>();
        return outline ? outline : dialogue.gameObject.AddComponent<WindowOutline>();
    }
}
