// Host-side helpers that set scenes and prefabs up the way the Unity editor would: objects, components,
// wired fields and the buttons' persistent listeners. Nothing here does what the game's code does for itself.
using System;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Kit
{
    // The editor writes a text's serialized string, without the setter's localization.
    static readonly System.Reflection.FieldInfo s_TextField = typeof(Text).GetField("m_Text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

    /// <summary>A new object under parent (or at the root), inactive when asked.</summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, bool active = true) => Go(name, parent, active, true);

    /// <summary>Adds a component and sets its fields, as the inspector does.</summary>
    public static T With<T>(this GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.GetComponent<T>() ?? go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    public static T Asset<T>(string name) where T : UnityEngine.Object
    {
        var a = Resources.Load<T>(name);
        if (!a) throw new InvalidOperationException("missing asset " + typeof(T).Name + " " + name);
        return a;
    }

    /// <summary>A persistent listener, as the editor wires a button or a UnityEvent field.</summary>
    public static void On(UnityEvent e, UnityAction a) => UnityEventTools.AddPersistentListener(e, a);
    public static void On(UnityEvent<bool> e, UnityAction<bool> a) => UnityEventTools.AddPersistentListener(e, a);
    public static void On(UnityEventBase e, UnityAction<int> a, int arg) => UnityEventTools.AddIntPersistentListener(e, a, arg);
    public static void On(UnityEventBase e, UnityAction<bool> a, bool arg) => UnityEventTools.AddBoolPersistentListener(e, a, arg);
    public static void On(UnityEventBase e, UnityAction<string> a, string arg) => UnityEventTools.AddStringPersistentListener(e, a, arg);

    public static Canvas Canvas(string name, Transform parent = null, int order = 0)
    {
        var go = Ui(name, parent);
        // Screen-space canvases sit apart from the world's screen points, so that UI and world clicks don't overlap.
        go.transform.localPosition = new Vector3(-4000, -4000, 0);
        return go.With<Canvas>(c => c.sortingOrder = order);
    }

    /// <summary>A text; "$n" texts are string ids shown through the game's LocalizedText.</summary>
    public static Text Label(Transform parent, string name, string text = "", bool active = true)
    {
        var go = Ui(name, parent, active);
        Text t = text.StartsWith("$") ? go.With<LocalizedText>() : go.With<Text>();
        s_TextField.SetValue(t, text);
        return t;
    }

    public static Image Image(Transform parent, string name, bool active = true) =>
        Ui(name, parent, active).With<Image>(i => i.sprite = Resources.Load<Sprite>("blank"));

    public static Button Button(Transform parent, string name, string label = null, UnityAction click = null, bool active = true)
    {
        var b = Ui(name, parent, active).With<Image>().gameObject.With<Button>();
        if (label != null) Label(b.transform, "Text", label);
        if (click != null) On(b.onClick, click);
        return b;
    }

    public static Toggle Toggle(Transform parent, string name, string label = null, UnityAction<bool> changed = null, bool on = false)
    {
        var t = Ui(name, parent).With<Image>().gameObject.With<Toggle>(x => x.isOn = on);
        if (label != null) Label(t.transform, "Label", label);
        if (changed != null) On(t.onValueChanged, changed);
        return t;
    }

    /// <summary>The pad can select it (on that focus layer), as the prefab's GamepadSelectable does.</summary>
    public static T Pad<T>(this T c, int layer = 0, bool changeFocus = true) where T : Component
    {
        c.gameObject.With<GamepadSelectable>(s => { s.m_Layer = layer; s.m_ChangeFocus = changeFocus; });
        return c;
    }

    /// <summary>Its children are laid out in cells of that size, rows filling its width (100 by default: one column).</summary>
    public static T Grid<T>(this T c, float width = 100, float height = 40) where T : Component
    {
        c.gameObject.With<GridLayoutGroup>(g => g.cellSize = new Vector2(width, height));
        return c;
    }

    public static Slider Slider(Transform parent, string name, float min, float max, float value = 0) =>
        Ui(name, parent).With<Slider>(s => { s.minValue = min; s.maxValue = max; s.value = value; });

    /// <summary>An Animator whose controller declares the given parameters (name:type, type f/i/b/t).</summary>
    public static Animator Animator(GameObject go, params string[] parameters)
    {
        var ctrl = new RuntimeAnimatorController { name = go.name + "_controller" };
        foreach (var p in parameters)
        {
            var parts = p.Split(':');
            var type = parts.Length < 2 ? AnimatorControllerParameterType.Trigger : parts[1] switch
            {
                "f" => AnimatorControllerParameterType.Float, "i" => AnimatorControllerParameterType.Int,
                "b" => AnimatorControllerParameterType.Bool, _ => AnimatorControllerParameterType.Trigger
            };
            ctrl.parameters.Add(new AnimatorControllerParameter { name = parts[0], type = type });
        }
        return go.With<Animator>(a => a.runtimeAnimatorController = ctrl);
    }
}

/// <summary>
/// Host-side stand-in for an animation clip's events (not game code): while the object is active and its animator,
/// if it has one, is enabled, after Delay seconds of game time it sends Method(Argument) to the object and its parents,
/// as a clip's event would.
/// </summary>
public class ClipEvent : MonoBehaviour
{
    public string Method;
    public string Argument;
    public float Delay = 1f;
    public bool Unscaled;
    float m_Elapsed;

    void OnEnable() => m_Elapsed = 0;

    void Update()
    {
        if (m_Elapsed < 0 || TryGetComponent<Animator>(out var a) && !a.enabled) return;
        m_Elapsed += Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_Elapsed < Delay) return;
        m_Elapsed = -1;
        SendMessageUpwards(Method, Argument, SendMessageOptions.DontRequireReceiver);
    }
}
