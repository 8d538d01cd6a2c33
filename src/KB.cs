/*
 * Holds the static map from each camera action to its key, filled in the static constructor with a
 * default for every action, so KC finds an entry for each one. BindKey and BindMouse change an
 * entry but refuse a key that a different action already uses.
 */
using System.Collections.Generic;
using UnityEngine;

public static class KB
{
    private static Dictionary<KeyTypes, KeyCode> Keys;
    private static KeyCode[] MouseButtons;

    public static Dictionary<KeyTypes, KeyCode> keys { get { return Keys; } }

    static KB()
    {
        Keys = new Dictionary<KeyTypes, KeyCode>()
        {
            { KeyTypes.CameraDrag, KeyCode.Mouse0 },
            { KeyTypes.CameraUp, KeyCode.W },
            { KeyTypes.CameraDown, KeyCode.S },
            { KeyTypes.CameraLeft, KeyCode.A },
            { KeyTypes.CameraRight, KeyCode.D }
        };
        MouseButtons = new KeyCode[] { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2 };
    }

    public static KeyCode KC(KeyTypes type)
    {
        return Keys[type];
    }
    
    public static void BindKey(KeyTypes type, KeyCode code)
    {
        // Refuses a key bound to a different action, so no two actions share one. Rebinding an
        // action to the key it already has passes and changes nothing.
        if (Keys.ContainsValue(code) && Keys[type] != code)
            return;
        Keys[type] = code;
    }

    public static void BindMouse(KeyTypes type, int code)
    {
        // Mouse indexes 0, 1 and 2 map to Mouse0 to Mouse2. For example, 1 gives KeyCode.Mouse1,
        // while 3 or -1 is ignored.
        if (code < 0 || code >= MouseButtons.Length)
            return;
        var key = MouseButtons[code];
        if (Keys.ContainsValue(key) && Keys[type] != key)
            return;
        Keys[type] = key;
    }

    public enum KeyTypes
    {
        CameraDrag,
        CameraUp,
        CameraDown,
        CameraLeft,
        CameraRight
    }

    public enum InputType
    {
        Keyboard,
        Mouse
    }
}
