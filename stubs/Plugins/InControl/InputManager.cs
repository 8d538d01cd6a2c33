// Stand-in for InControl's InputManager and InputDevice: one active device whose controls the host sets
// (HostPad), and a hidden updater that tells each action set, once a frame, which kind of input was used last.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        // A value set between frames holds from the next frame on; the one before it is kept for WasPressed.
        readonly Dictionary<InputControlType, (float now, float before, int from)> m_Controls = new Dictionary<InputControlType, (float, float, int)>();
        public string Name { get; }
        public float Vibration { get; private set; }
        internal InputDevice(string name) { Name = name; }

        internal float Read(InputControlType control, bool previousFrame)
        {
            if (!m_Controls.TryGetValue(control, out var c)) return 0f;
            return Time.frameCount - (previousFrame ? 1 : 0) >= c.from ? c.now : c.before;
        }
        internal void Set(InputControlType control, float value)
        {
            int next = Time.frameCount + 1;
            m_Controls.TryGetValue(control, out var c);
            m_Controls[control] = (value, c.from == next ? c.before : Read(control, false), next);
            int button = Array.IndexOf(s_Buttons, control);
            if (button >= 0) Input.SetKey(KeyCode.JoystickButton0 + button, value != 0f);
        }

        // Unity counts a pad's buttons as keys (Input.anyKey), JoystickButton0 on from Action1.
        static readonly InputControlType[] s_Buttons = { InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Action4,
            InputControlType.LeftBumper, InputControlType.RightBumper, InputControlType.Back, InputControlType.Start, InputControlType.LeftStickButton,
            InputControlType.RightStickButton, InputControlType.View, InputControlType.Menu, InputControlType.Options, InputControlType.Share };

        static bool IsStick(InputControlType c) => c <= InputControlType.RightStickRight && c != InputControlType.LeftStickButton;
        public bool AnyButtonWasReleased => m_Controls.Keys.Any(c => !IsStick(c) && Read(c, false) == 0f && Read(c, true) != 0f);

        /// <summary>The null device ("None": no pad) has no motors.</summary>
        public void Vibrate(float intensity) => Vibration = Name == "None" ? 0f : intensity;
        public void StopVibration() => Vibration = 0f;
    }

    public static class InputManager
    {
        static readonly List<PlayerActionSet> s_Sets = new List<PlayerActionSet>();
        static Updater s_Updater;
        public static InputDevice ActiveDevice { get; private set; } = new InputDevice("None");
        public static event Action<InputDevice> OnActiveDeviceChanged;

        internal static void SetActiveDevice(InputDevice device)
        {
            ActiveDevice = device;
            OnActiveDeviceChanged?.Invoke(device);
        }

        internal static void Track(PlayerActionSet set)
        {
            s_Sets.Add(set);
            EnsureUpdater();
        }

        internal static void EnsureUpdater()
        {
            if (s_Updater || EngineLoop.BuildingAsset || s_Sets.Count == 0) return;
            var go = new GameObject("InControl") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Updater = go.AddComponent<Updater>();
        }

        class Updater : MonoBehaviour
        {
            void Update() { foreach (var set in s_Sets.ToList()) set.UpdateLastInputType(); }
        }
    }
}
