// Stand-in for InControl's controls and actions: values are read from this frame's and the last frame's input
// (UnityEngine.Input for keys and mouse buttons, InputManager.ActiveDevice for the pad), so WasPressed holds
// in the one frame a binding went down, whoever reads it and whenever.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public enum InputControlType
    {
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, LeftBumper, RightBumper,
        Action1, Action2, Action3, Action4,
        Start, Back, Menu, View, Options, Share, TouchPadTap
    }
    public enum Key { Escape }
    public enum Mouse { LeftButton }
    public enum BindingSourceType { None, DeviceBindingSource, KeyBindingSource, MouseBindingSource }

    public abstract class OneAxisInputControl
    {
        internal abstract float Read(bool previousFrame);
        public float Value => Read(false);
        public bool IsPressed => Value != 0f;
        public bool WasPressed => IsPressed && Read(true) == 0f;
        public bool WasReleased => !IsPressed && Read(true) != 0f;
        public static implicit operator bool(OneAxisInputControl control) => control.IsPressed;
        public static implicit operator float(OneAxisInputControl control) => control.Value;
    }

    public class PlayerAction : OneAxisInputControl
    {
        readonly List<(BindingSourceType type, Func<bool, float> read)> m_Bindings = new List<(BindingSourceType, Func<bool, float>)>();
        int m_ClearedFrame = -1;
        internal PlayerAction() { }

        public void AddDefaultBinding(InputControlType control) =>
            m_Bindings.Add((BindingSourceType.DeviceBindingSource, previous => InputManager.ActiveDevice.Read(control, previous)));
        public void AddDefaultBinding(Key key) => AddKey(BindingSourceType.KeyBindingSource, (KeyCode)Enum.Parse(typeof(KeyCode), key.ToString()));
        public void AddDefaultBinding(Mouse button) => AddKey(BindingSourceType.MouseBindingSource, KeyCode.Mouse0 + (int)button);
        void AddKey(BindingSourceType type, KeyCode key) => m_Bindings.Add((type, previous => HeldIn(key, previous) ? 1f : 0f));
        // Input keeps this frame's keys; last frame's follow from the down/up edges.
        static bool HeldIn(KeyCode key, bool previous) => previous ? Input.GetKey(key) && !Input.GetKeyDown(key) || Input.GetKeyUp(key) : Input.GetKey(key);

        public void ClearBindings() => m_Bindings.Clear();
        /// <summary>The action reads as released for the rest of this frame, so one press is handled once.</summary>
        public void ClearInputState() => m_ClearedFrame = Time.frameCount;

        internal override float Read(bool previousFrame)
        {
            InputManager.EnsureUpdater();
            if (m_ClearedFrame == Time.frameCount) return 0f;
            float v = 0f;
            foreach (var b in m_Bindings) v = Mathf.Max(v, b.read(previousFrame));
            return v;
        }

        /// <summary>The kind of the first binding that went down this frame, or None.</summary>
        internal BindingSourceType PressedSource() =>
            m_Bindings.Where(b => b.read(false) != 0f && b.read(true) == 0f).Select(b => b.type).FirstOrDefault();
    }

    public class PlayerOneAxisAction : OneAxisInputControl
    {
        readonly PlayerAction m_Negative, m_Positive;
        internal PlayerOneAxisAction(PlayerAction negative, PlayerAction positive) { m_Negative = negative; m_Positive = positive; }
        internal override float Read(bool previousFrame) => m_Positive.Read(previousFrame) - m_Negative.Read(previousFrame);
    }

    public class TwoAxisInputControl
    {
        readonly OneAxisInputControl m_X, m_Y;
        internal TwoAxisInputControl(OneAxisInputControl x, OneAxisInputControl y) { m_X = x; m_Y = y; }
        bool Held(bool previousFrame) => m_X.Read(previousFrame) != 0f || m_Y.Read(previousFrame) != 0f;
        public bool IsPressed => Held(false);
        public bool WasPressed => Held(false) && !Held(true);
        public bool WasReleased => !Held(false) && Held(true);
        public static implicit operator bool(TwoAxisInputControl control) => control.IsPressed;
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
            : base(new PlayerOneAxisAction(negativeX, positiveX), new PlayerOneAxisAction(negativeY, positiveY)) { }
    }

    public abstract class PlayerActionSet
    {
        readonly List<PlayerAction> m_Actions = new List<PlayerAction>();
        public BindingSourceType LastInputType { get; private set; }
        public event Action<BindingSourceType> OnLastInputTypeChanged;

        protected PlayerActionSet() => InputManager.Track(this);

        protected PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction();
            m_Actions.Add(action);
            return action;
        }
        protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negative, PlayerAction positive) => new PlayerOneAxisAction(negative, positive);
        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY) =>
            new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);

        internal void UpdateLastInputType()
        {
            var type = m_Actions.Select(a => a.PressedSource()).FirstOrDefault(t => t != BindingSourceType.None);
            if (type == BindingSourceType.None || type == LastInputType) return;
            LastInputType = type;
            OnLastInputTypeChanged?.Invoke(type);
        }
    }
}
