// Stand-in for UnityEngine.SceneManagement and AsyncOperation: a scene load hands the scene's name to the host
// (EngineLoop.SceneBuilder), which sets the scene up in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true; progress = 1f;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name; public int buildIndex; public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.isLoaded;
        public int rootCount => m_Data != null && m_Data.isLoaded ? m_Data.roots.Count : 0;
        public string path => m_Data == null ? null : "Assets/Scenes/" + m_Data.name + ".unity";
        public bool IsValid() => m_Data != null && m_Data.isLoaded;
        public GameObject[] GetRootGameObjects() => m_Data?.roots.ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object o) => o is Scene s && s.m_Data == m_Data;
        public override int GetHashCode() => m_Data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static SceneData s_Active, s_DontDestroy;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => s_Scenes.Count(s => s.isLoaded);
        public static int sceneCountInBuildSettings => EngineLoop.BuildScenes.Length;

        internal static void Reset()
        {
            s_Scenes.Clear(); s_Pending.Clear();
            s_Active = s_DontDestroy = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        static SceneData Active
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData { name = "Untitled", buildIndex = -1, isLoaded = true };
                    s_Scenes.Add(s_Active);
                }
                return s_Active;
            }
        }

        internal static void AddRoot(GameObject go)
        {
            go.m_SceneData = Active;
            Active.roots.Add(go);
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.m_IsAsset || root.m_SceneData == null) return;
            if (s_DontDestroy == null) s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            root.m_SceneData.roots.Remove(root);
            root.m_SceneData = s_DontDestroy;
            s_DontDestroy.roots.Add(root);
        }

        /// <summary>Root objects of every loaded scene, the DontDestroyOnLoad one included.</summary>
        internal static IEnumerable<GameObject> AllRoots()
        {
            var scenes = s_Scenes.Where(s => s.isLoaded).ToList();
            if (s_DontDestroy != null) scenes.Add(s_DontDestroy);
            return scenes.SelectMany(s => s.roots.ToList()).Where(g => g);
        }

        public static Scene GetActiveScene() => new Scene(Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            var old = GetActiveScene();
            s_Active = scene.m_Data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes.Where(s => s.isLoaded).ElementAt(index));
        public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(s => s.isLoaded && s.name == name));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(s_Scenes.FirstOrDefault(s => s.isLoaded && s.buildIndex == index));

        static string NameOf(int index) => EngineLoop.BuildScenes[index];

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => s_Pending.Add((sceneName, mode, null));

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            var s = s_Scenes.FirstOrDefault(x => x.isLoaded && x.name == sceneName);
            if (s != null) Unload(s);
            op.Complete();
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

        /// <summary>At a frame's end: a plain load happens now; an async one loads its share, and loads when it is allowed to.</summary>
        internal static void ApplyPending()
        {
            foreach (var p in s_Pending.ToList())
            {
                if (p.op == null) { s_Pending.Remove(p); LoadNow(p.name, p.mode); continue; }
                p.op.progress = Mathf.Min(0.9f, p.op.progress + 0.3f);
                if (p.op.progress >= 0.9f && p.op.allowSceneActivation)
                {
                    s_Pending.Remove(p);
                    LoadNow(p.name, p.mode);
                    p.op.Complete();
                }
            }
        }

        static void Unload(SceneData s)
        {
            foreach (var root in s.roots.ToList()) if (root) root.DestroyNow();
            s.isLoaded = false;
            s_Scenes.Remove(s);
            sceneUnloaded?.Invoke(new Scene(s));
        }

        /// <summary>Loads a scene at once: unloads the others (Single), then lets the host build it and awakens it.</summary>
        public static void LoadNow(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Scenes.ToList()) Unload(s);
            var data = new SceneData { name = sceneName, buildIndex = Array.IndexOf(EngineLoop.BuildScenes, sceneName), isLoaded = true };
            s_Scenes.Add(data);
            var previous = s_Active;
            s_Active = data;
            EngineLoop.Deferring(() => EngineLoop.SceneBuilder?.Invoke(sceneName));
            if (mode == LoadSceneMode.Additive && previous != null && previous.isLoaded) s_Active = previous;
            Debug.Log("Scene loaded: " + sceneName);
            sceneLoaded?.Invoke(new Scene(data), mode);
        }
    }
}
