// Stand-in for Unity's Animator and its controller: a small state machine with parameters, triggers, timed states,
// transitions and StateMachineBehaviour callbacks. Nothing is animated (no curves are applied); the host plays
// animation events itself. AnimationCurve evaluates for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; settable here as there is no imported animation to measure.</summary>
        public float length = 1f;
    }

    /// <summary>
    /// The controller the host or data declares: parameters, states (the first is the default state) and
    /// transitions. A transition with no "from" leaves any state but the one it leads to; with hasExitTime it
    /// waits until the state has played once (normalizedTime 1); all its conditions must hold, and the triggers it
    /// tests are consumed. Transitions are instantaneous.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();

        public AnimationClip[] animationClips => states.Select(s => s.motion).Where(m => m != null).Distinct().ToArray();

        [Serializable]
        public class State
        {
            public string name;
            /// <summary>Its length is the state's; without one a state lasts 1 s.</summary>
            public AnimationClip motion;
            public float speed = 1f;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            internal float Length => motion != null && motion.length > 0 ? motion.length : 1f;
        }

        public enum ConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

        [Serializable]
        public class Condition
        {
            public string parameter;
            public ConditionMode mode = ConditionMode.If;
            public float threshold;
        }

        [Serializable]
        public class Transition
        {
            public string from, to;
            public bool hasExitTime;
            public List<Condition> conditions = new List<Condition>();
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float speedMultiplier => 1f;
        public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
    }

    public sealed class Animator : Behaviour
    {
        static readonly List<Animator> s_All = new List<Animator>();
        [SerializeField] RuntimeAnimatorController m_Controller;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        Dictionary<string, (AnimatorControllerParameterType type, float value)> m_Values;
        RuntimeAnimatorController.State m_State;
        float m_Time;

        Animator() { s_All.Add(this); }
        internal override void OnComponentDestroy() { base.OnComponentDestroy(); s_All.Remove(this); }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; if (isActiveAndEnabled) Rebind(); }
        }
        /// <summary>Parameters live only while the animator is enabled and active, as in Unity.</summary>
        public bool isInitialized => m_Values != null;
        public AnimatorControllerParameter[] parameters => m_Controller != null ? m_Controller.parameters.ToArray() : new AnimatorControllerParameter[0];
        public int parameterCount => parameters.Length;

        void OnEnable() => Rebind();
        void OnDisable() { m_Values = null; m_State = null; }
        void Rebind()
        {
            m_Values = m_Controller == null ? null : m_Controller.parameters.ToDictionary(p => p.name,
                p => (p.type, p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.defaultBool ? 1f : 0f));
            m_State = null;
        }

        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            if (m_Values == null) return;
            if (!m_Values.TryGetValue(name, out var v)) { Debug.LogWarning("Parameter '" + name + "' does not exist."); return; }
            if (v.type != type) { Debug.LogWarning("Parameter type '" + type + "' does not match '" + name + "'."); return; }
            m_Values[name] = (type, value);
        }
        float Get(string name) => m_Values != null && m_Values.TryGetValue(name, out var v) ? v.value : 0f;

        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value ? 1 : 0);
        public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 1);
        public float GetFloat(string name) => Get(name);
        public int GetInteger(string name) => (int)Get(name);
        public bool GetBool(string name) => Get(name) != 0;

        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State == null ? default : new AnimatorStateInfo
        {
            m_Name = m_State.name, normalizedTime = m_Time / m_State.Length, length = m_State.Length, speed = m_State.speed,
        };

        internal static void StepAll()
        {
            s_All.RemoveAll(a => a.m_Destroyed);
            foreach (var a in s_All.ToList()) if (a.isActiveAndEnabled && a.m_Values != null && a.gameObject.InLoadedScene) a.Step();
        }

        void Step()
        {
            if (m_State == null)
            {
                if (m_Controller.states.Count > 0) Enter(m_Controller.states[0]);
                return;
            }
            m_Time += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed * m_State.speed;
            var t = m_Controller.transitions.FirstOrDefault(x => (string.IsNullOrEmpty(x.from) ? x.to != m_State.name : x.from == m_State.name)
                && (!x.hasExitTime || m_Time >= m_State.Length) && x.conditions.All(Holds));
            if (t == null) return;
            foreach (var c in t.conditions)
                if (m_Values.TryGetValue(c.parameter, out var v) && v.type == AnimatorControllerParameterType.Trigger) m_Values[c.parameter] = (v.type, 0);
            var next = m_Controller.states.FirstOrDefault(s => s.name == t.to);
            if (next == null) Debug.LogWarning("Animator state '" + t.to + "' does not exist."); else Enter(next);
        }

        bool Holds(RuntimeAnimatorController.Condition c)
        {
            float v = Get(c.parameter);
            switch (c.mode)
            {
                case RuntimeAnimatorController.ConditionMode.If: return v != 0;
                case RuntimeAnimatorController.ConditionMode.IfNot: return v == 0;
                case RuntimeAnimatorController.ConditionMode.Greater: return v > c.threshold;
                case RuntimeAnimatorController.ConditionMode.Less: return v < c.threshold;
                case RuntimeAnimatorController.ConditionMode.Equals: return v == c.threshold;
                default: return v != c.threshold;
            }
        }

        void Enter(RuntimeAnimatorController.State state)
        {
            if (m_State != null) Call(m_State, (b, i) => b.OnStateExit(this, i, 0));
            m_State = state;
            m_Time = 0;
            Call(state, (b, i) => b.OnStateEnter(this, i, 0));
        }

        void Call(RuntimeAnimatorController.State state, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var b in state.behaviours.ToList())
            {
                if (m_Values == null) return;
                try { call(b, info); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    /// <summary>Cubic Hermite curve through its keys, clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }
        public AnimationCurve() : this(new Keyframe[0]) { }
        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = value; }
        public int length => m_Keys.Length;

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                var a = m_Keys[i - 1]; var b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                     + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
