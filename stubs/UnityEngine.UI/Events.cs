// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and the editor's UnityEditor.Events.UnityEventTools:
// runtime listeners are delegates; persistent listeners (target object, method name, optional argument) are serialized,
// so Instantiate remaps their target, and are called by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    class PersistentCall
    {
        public Object target;
        public string methodName;
        // null: the event's own arguments are passed; else these fixed ones (none for a void call).
        public object[] arguments;

        internal void Invoke(object[] eventArgs)
        {
            if (!target) return;
            var args = arguments ?? eventArgs;
            var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && Fits(x.GetParameters(), args));
            if (m == null) { Debug.LogError("Missing method " + methodName + " on " + target); return; }
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static bool Fits(ParameterInfo[] ps, object[] args) =>
            ps.Length == args.Length && ps.Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(b => b);
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() => m_Calls.Clear();

        protected void AddCall(Delegate call) => m_Calls.Add(call);
        protected void RemoveCall(Delegate call) => m_Calls.Remove(call);

        /// <summary>Persistent listeners first, then runtime ones, each from a copy of the list.</summary>
        protected void InvokeAll(object[] args, Action<Delegate> runtime)
        {
            foreach (var p in m_PersistentCalls.ToList()) p.Invoke(args);
            foreach (var d in m_Calls.ToList()) runtime(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(new object[0], d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }
}

namespace UnityEditor.Events
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>The editor's way to wire a listener that is saved with the object (the host builds scenes with it).</summary>
    public static class UnityEventTools
    {
        static void Add(UnityEventBase ev, Delegate call, object[] arguments)
        {
            if (!(call.Target is Object target)) throw new ArgumentException("A persistent listener's target must be a UnityEngine.Object: " + call.Method.Name);
            ev.m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, arguments = arguments });
        }

        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call, null);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => Add(unityEvent, call, null);
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => Add(unityEvent, call, new object[0]);
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) => Add(unityEvent, call, new object[] { argument });
        public static void AddFloatPersistentListener(UnityEventBase unityEvent, UnityAction<float> call, float argument) => Add(unityEvent, call, new object[] { argument });
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) => Add(unityEvent, call, new object[] { argument });
        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) => Add(unityEvent, call, new object[] { argument });
        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : Object => Add(unityEvent, call, new object[] { argument });
    }
}
