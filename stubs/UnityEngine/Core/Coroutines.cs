// Stand-in for Unity's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator Routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float waitUntil;
        internal bool done;
        internal string methodName;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, EndOfFrame }
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, Routine = routine };
            c.stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Running.Where(c => c.owner == owner && which(c)).ToList())
            {
                c.done = true;
                s_Running.Remove(c);
            }
        }

        internal static void Clear() => s_Running.Clear();

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.waitingFor)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= c.waitUntil;
                case Coroutine other: return phase == Phase.Update && other.done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                case CustomYieldInstruction cy: return phase == Phase.Update && !cy.keepWaiting;
                default: return phase == Phase.Update;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (var c in s_Running.ToList())
            {
                if (c.done || !s_Running.Contains(c)) continue;
                if (!c.owner) { c.done = true; s_Running.Remove(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            c.waitingFor = null;
            while (!c.done && c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                switch (y)
                {
                    case IEnumerator nested when !(y is CustomYieldInstruction):
                        c.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.waitUntil = Time.time + w.m_Seconds;
                        break;
                }
                c.waitingFor = y;
                return;
            }
            Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            s_Running.Remove(c);
        }
    }
}
