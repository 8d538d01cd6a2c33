// Stand-in for UnityEngine.GameObject: components, activation with Awake/OnEnable/OnDisable, tags, layers, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        [SerializeField] bool m_ActiveSelf = true;
        internal SceneManagement.SceneData m_SceneData;
        internal bool m_IsAsset;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = EngineLoop.BuildingAsset;
            if (!m_IsAsset) SceneManagement.SceneManager.AddRoot(this);
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var c in components)
                if (c != typeof(RectTransform) && c != typeof(Transform)) AddComponent(c);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public SceneManagement.Scene scene => new SceneManagement.Scene(transform.root.gameObject.m_SceneData);
        internal bool InLoadedScene => !m_IsAsset && scene.IsValid();
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) EngineLoop.Activate(this); else Deactivate(this);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var go in root.transform.SelfAndDescendants().Select(t => t.gameObject).ToList())
            {
                foreach (var c in go.m_Components.OfType<Behaviour>().ToList())
                    c.CallOnDisable();
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>())
                    Coroutines.Stop(mb, _ => true);
            }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform && m_Components.Count > 0 && m_Components[0] is Transform old)
            {
                // a RectTransform replaces the plain Transform, keeping its place in the hierarchy
                var nt = (Transform)c;
                nt.CopyFrom(old);
                m_Components[0] = nt;
                old.m_Destroyed = true;
                s_Live.Remove(old);
                return;
            }
            m_Components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.s_Behaviours.Add(mb);
        }

        internal void RemoveComponent(Component c) => m_Components.Remove(c);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform) && transform is RectTransform r) return r;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Serialized.FillDefaults(c);
            Attach(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default; }
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        public Component GetComponent(string type) => m_Components.FirstOrDefault(c => c.GetType().Name == type && !c.m_Destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();

        // The object searched from counts even when inactive; below it, only children active themselves unless asked
        // (a hidden template's clone finds its label before it is shown).
        IEnumerable<GameObject> Descendants(bool includeInactive) =>
            new[] { this }.Concat(transform.m_Children.ToList().Where(c => includeInactive || c.gameObject.activeSelf).SelectMany(c => c.gameObject.Descendants(includeInactive)));

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Descendants(includeInactive)) { var c = go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Descendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy || t == transform) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in m_Components.OfType<MonoBehaviour>().ToList())
                any |= value == null ? Messages.Send(c, methodName) : Messages.Send(c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var go in Descendants(false).ToList()) go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Deactivate(this);
            foreach (var child in transform.Children.ToList()) child.gameObject.DestroyNow();
            foreach (var c in m_Components.Skip(1).Reverse().ToList()) c.DestroyNow();
            transform.SetParent(null, false);
            transform.m_Destroyed = true;
            s_Live.Remove(transform);
            m_SceneData?.roots.Remove(this);
            base.DestroyNow();
        }

        /// <summary>Finds an active object by name, or by a path such as "Canvas/Menu/Button".</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var root in SceneManagement.SceneManager.AllRoots())
            {
                if (!root.activeInHierarchy) continue;
                if (parts.Length > 1 || name.StartsWith("/"))
                {
                    if (root.name != parts[0]) continue;
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else
                {
                    var hit = root.transform.SelfAndDescendants(false).FirstOrDefault(t => t.name == name);
                    if (hit != null) return hit.gameObject;
                }
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            SceneManagement.SceneManager.AllRoots().SelectMany(r => r.transform.SelfAndDescendants(false)).Select(t => t.gameObject).Where(g => g.tag == tag).ToArray();
    }
}
