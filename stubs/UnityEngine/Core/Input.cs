// Stand-in for Unity's legacy Input: the host sets keys, mouse buttons, the pointer, axes and touches;
// GetKeyDown/GetKeyUp are true in the frame a key changed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47, Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57, Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96, A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122, Delete = 127, Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296, Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329, JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344, JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId; public Vector2 position; public Vector2 deltaPosition; public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>(), s_Wanted = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Tapped = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly List<Touch> s_Touches = new List<Touch>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; set; } = "";
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; }

        // The host's side: what is held from the next frame on, and presses that last one frame.
        public static void SetKey(KeyCode key, bool down) { if (down) s_Wanted.Add(key); else s_Wanted.Remove(key); }
        public static void Tap(KeyCode key) => s_Tapped.Add(key);
        public static void SetAxis(string axis, float value) => s_Axes[axis] = value;
        public static void SetTouches(params Touch[] touches) { s_Touches.Clear(); s_Touches.AddRange(touches); }

        internal static void BeginFrame()
        {
            s_Prev.Clear(); s_Prev.UnionWith(s_Held);
            s_Held.Clear(); s_Held.UnionWith(s_Wanted); s_Held.UnionWith(s_Tapped);
            s_Tapped.Clear();
        }
        internal static void EndFrame() { mouseScrollDelta = Vector2.zero; inputString = ""; }
        internal static void Reset() { s_Held.Clear(); s_Prev.Clear(); s_Wanted.Clear(); s_Tapped.Clear(); s_Axes.Clear(); s_Touches.Clear(); mousePosition = Vector3.zero; }
        internal static IEnumerable<KeyCode> KeysDownThisFrame() => s_Held.Where(k => !s_Prev.Contains(k)).ToList();

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Held.Contains(key) && !s_Prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Held.Contains(key) && s_Prev.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        static KeyCode KeyFromName(string name) => System.Enum.TryParse<KeyCode>(name, true, out var k) ? k : KeyCode.None;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Held.Any(k => !s_Prev.Contains(k));
        public static float GetAxis(string axis) => s_Axes.TryGetValue(axis, out var v) ? v : 0f;
        public static float GetAxisRaw(string axis) => Mathf.Sign(GetAxis(axis)) * (GetAxis(axis) == 0 ? 0 : 1);
        public static int touchCount => s_Touches.Count;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static Touch[] touches => s_Touches.ToArray();
    }
}
