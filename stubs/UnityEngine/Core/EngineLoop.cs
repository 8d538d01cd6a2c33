// Stand-in for the Unity player loop (not a Unity API): the host calls Step() for each frame.
// It awakens objects as Unity does after a scene or prefab is loaded, calls Start/Update/LateUpdate/OnGUI,
// runs coroutines and Invoke timers, destroys objects at the frame's end and applies scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Seconds of game time per frame.</summary>
        public const float FrameStep = 1f / 30f;
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static int s_DeferDepth, s_AssetDepth;
        static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

        class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        /// <summary>Builds the named scene from code: the host's part of a scene load.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>The scenes of the build settings, by build index.</summary>
        public static string[] BuildScenes = new string[0];
        public static bool QuitRequested { get; internal set; }
        public static bool DebugBuild { get; set; }
        public static int Frame { get; private set; }
        public static bool BuildingAsset => s_AssetDepth > 0;
        internal static bool Deferred => s_DeferDepth > 0;

        public static Type FindType(string name)
        {
            if (s_TypeCache.TryGetValue(name, out var t)) return t;
            // Unity loads every script assembly at start; here the ones not yet touched are loaded on a miss.
            for (int pass = 0; pass < 2 && t == null; pass++)
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (pass == 1)
                        foreach (var r in a.GetReferencedAssemblies())
                            try { Assembly.Load(r); } catch (System.IO.IOException) { }
                    t = a.GetType(name, false);
                    if (t != null) break;
                }
            if (t == null) t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null);
            return s_TypeCache[name] = t;
        }

        /// <summary>Builds an asset such as a prefab: the objects made inside belong to no scene and are never awakened.</summary>
        public static T MakeAsset<T>(string path, Func<T> build) where T : Object
        {
            s_AssetDepth++;
            T asset;
            try { asset = build(); }
            finally { s_AssetDepth--; }
            asset.name = path.Split('/').Last();
            Resources.Register(path, asset);
            return asset;
        }

        /// <summary>Objects made inside are awakened together when it returns, as after a scene load.</summary>
        public static void Deferring(Action build)
        {
            s_DeferDepth++;
            try { build(); }
            finally { s_DeferDepth--; }
            if (s_DeferDepth == 0)
                foreach (var root in SceneManager.AllRoots().ToList())
                    if (root.activeInHierarchy) Activate(root);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && !Deferred && !c.gameObject.m_IsAsset && c.gameObject.activeInHierarchy)
            {
                b.CallAwake();
                if (b.enabled && !b.m_Destroyed) b.CallOnEnable();
            }
        }

        internal static void Activate(GameObject root)
        {
            if (Deferred || root.m_IsAsset) return;
            foreach (var go in root.transform.SelfAndDescendants(false).Select(t => t.gameObject).ToList())
                foreach (var b in go.m_Components.OfType<Behaviour>().ToList())
                {
                    if (!go.activeInHierarchy || b.m_Destroyed) break;
                    b.CallAwake();
                    if (b.enabled && !b.m_Destroyed && go.activeInHierarchy) b.CallOnEnable();
                }
        }

        internal static void ScheduleDestroy(Object obj, float t) => s_DestroyQueue.Add((obj, Time.time + t));

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
            s_Invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => s_Invokes.RemoveAll(i => i.owner == mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => s_Invokes.Any(i => i.owner == mb && (method == null || i.method == method));

        static IEnumerable<MonoBehaviour> Live() => s_Behaviours.ToList().Where(b => b.isActiveAndEnabled);

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Frame++;
            Time.Advance(FrameStep);
            Input.BeginFrame();

            foreach (var b in Live())
                if (!b.m_Started && b.isActiveAndEnabled) { b.m_Started = true; Messages.Send(b, "Start"); }
            foreach (var b in Live()) Messages.Send(b, "FixedUpdate");
            Physics.Simulate(FrameStep);
            foreach (var b in Live()) if (b.m_Started) Messages.Send(b, "Update");
            RunInvokes();
            Coroutines.Resume(Coroutines.Phase.Update);
            foreach (var b in Live()) if (b.m_Started) Messages.Send(b, "LateUpdate");
            GUI.BeginFrame();
            foreach (var ev in Event.FrameEvents())
                foreach (var b in Live()) if (b.m_Started) { Event.current = ev; Messages.Send(b, "OnGUI"); }
            Event.current = null;
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            RunDestroys();
            SceneManager.ApplyPending();
            Input.EndFrame();
        }

        /// <summary>Runs frames until the condition holds or the frames run out; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void RunSeconds(float seconds)
        {
            int n = Mathf.CeilToInt(seconds / FrameStep);
            for (int i = 0; i < n && !QuitRequested; i++) Step();
        }

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToList())
            {
                if (!inv.owner) { s_Invokes.Remove(inv); continue; }
                if (Time.time < inv.time || !s_Invokes.Contains(inv)) continue;
                if (inv.repeat >= 0) inv.time += Mathf.Max(inv.repeat, FrameStep); else s_Invokes.Remove(inv);
                if (inv.owner.gameObject.activeInHierarchy) Messages.Send(inv.owner, inv.method);
            }
        }

        static void RunDestroys()
        {
            var due = s_DestroyQueue.Where(d => d.time <= Time.time).ToList();
            foreach (var d in due)
            {
                s_DestroyQueue.Remove(d);
                if (d.obj) d.obj.DestroyNow();
            }
        }

        /// <summary>Calls OnApplicationQuit on every behaviour and marks the player as quitting.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var b in s_Behaviours.ToList()) if (b) Messages.Send(b, "OnApplicationQuit");
        }

        /// <summary>Forgets every object, scene, timer and input state: a fresh player, for tests.</summary>
        public static void Reset()
        {
            foreach (var o in Object.s_Live.ToList()) o.m_Destroyed = true;
            Object.s_Live.Clear();
            s_Behaviours.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear();
            Coroutines.Clear();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            QualitySettings.Reset();
            Random.InitState(0); // as at a process start
            Input.Reset();
            PlayerPrefs.Load(); // what the last start saved, as a new process reads it
            Screen.Reset();
            Application.ResetLog();
            QuitRequested = false;
            Frame = 0;
            s_DeferDepth = s_AssetDepth = 0;
        }
    }
}
