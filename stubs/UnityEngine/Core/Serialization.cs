// Stand-in for Unity's serializer: which fields are serialized, Instantiate's deep copy of them,
// and the loading of assets from the JSON files under the Resources folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialized
    {
        /// <summary>A new object by its parameterless constructor (public or not), or an empty one when it has none.</summary>
        public static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_EngineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        /// <summary>Public or [SerializeField] instance fields that are not [NonSerialized] and hold no delegate, base classes first.</summary>
        public static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !s_EngineBases.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => (x.IsPublic || x.IsDefined(typeof(SerializeField), true) || AutoProperty(x)) && !x.IsNotSerialized
                        && !typeof(Delegate).IsAssignableFrom(x.FieldType) && !x.IsLiteral));
            return s_Fields[type] = list.ToArray();
        }

        // FullInspector's asset base also serializes public auto-properties: their backing fields, named as the property.
        static bool AutoProperty(FieldInfo x) => x.Name.EndsWith(">k__BackingField") && FullInspectorAsset(x.DeclaringType)
            && x.DeclaringType.GetProperty(MemberName(x), BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly) != null;
        static bool FullInspectorAsset(Type t) => t != null && (t.FullName == "FullInspector.BaseScriptableObject" || FullInspectorAsset(t.BaseType));
        public static string MemberName(MemberInfo m) => m.Name.StartsWith("<") ? m.Name.Substring(1, m.Name.IndexOf('>') - 1) : m.Name;

        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Type);

        public static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (IsPlain(t)) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate d)
                return d.Target is Object target && map.TryGetValue(target, out var mt) ? Delegate.CreateDelegate(d.GetType(), mt, d.Method) : d;
            if (!t.IsValueType && map.TryGetValue(v, out var seen)) return seen;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && v is IList list)
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var x in list) nl.Add(Copy(x, map));
                return nl;
            }
            if (t.IsGenericType && v is IDictionary dict)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[Copy(e.Key, map)] = Copy(e.Value, map);
                return nd;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            var n = Serialized.New(t);
            if (!t.IsValueType) map[v] = n;
            CopyFields(v, n, map);
            return n;
        }

        /// <summary>
        /// Unity's serializer never leaves a serialized string, array, list or plain serializable object null:
        /// a freshly loaded or added object gets "", empty collections and new instances (to a depth of 7).
        /// </summary>
        public static void FillDefaults(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && (typeof(IList).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t))) v = Activator.CreateInstance(t);
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true)
                    FillDefaults(v = New(t), depth + 1);
                if (v != null) f.SetValue(o, v);
            }
        }

        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
        }
    }

    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject go:
                    return CloneTree(go, parent, worldStays, at, map);
                case Component c:
                    CloneTree(c.gameObject, parent, worldStays, at, map);
                    return (Object)map[c];
                case ScriptableObject so:
                {
                    var n = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    map[so] = n;
                    Serialized.CopyFields(so, n, map);
                    n.name = so.name + "(Clone)";
                    n.Awaken();
                    return n;
                }
                default:
                {
                    var n = (Object)Activator.CreateInstance(original.GetType(), true);
                    for (var t = original.GetType(); t != typeof(Object); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            f.SetValue(n, f.GetValue(original));
                    n.name = original.name + "(Clone)";
                    return n;
                }
            }
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at, Dictionary<object, object> map)
        {
            GameObject root = null;
            EngineLoop.Deferring(() =>
            {
                var pairs = new List<(Component from, Component to)>();
                root = Make(src, map, pairs);
                foreach (var (from, to) in pairs) Serialized.CopyFields(from, to, map);
                root.name = src.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldStays);
                if (at.HasValue) { root.transform.position = at.Value.pos; root.transform.rotation = at.Value.rot; }
            });
            return root;
        }

        static GameObject Make(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            dst.tag = src.tag; dst.layer = src.layer; dst.isStatic = src.isStatic;
            dst.SetActive(src.activeSelf);
            map[src] = dst; map[src.transform] = dst.transform;
            var st = src.transform; var dt = dst.transform;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
            }
            foreach (var c in src.m_Components.Skip(1).ToList())
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in st.m_Children.ToList())
            {
                var cc = Make(child.gameObject, map, pairs);
                cc.transform.SetParent(dt, false);
                cc.transform.localPosition = child.localPosition;
            }
            return dst;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// Assets live as JSON under the Resources folder: a file holds one asset or an array of them, each with its
    /// "$type" and "name"; a reference to another asset is its name. Other files load as TextAssets.
    /// Art (sprites, sounds, materials …) that no file declares is a blank placeholder of that name.
    /// Prefabs come from the host (EngineLoop.MakeAsset or Provider).
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_ByPath = new Dictionary<string, Object>();
        static bool s_Loaded, s_Loading;
        public static string Root;
        /// <summary>The host's builder for assets no file holds (prefabs): path and wanted type.</summary>
        public static Func<string, Type, Object> Provider;

        static readonly Type[] s_Art = { typeof(Sprite), typeof(Texture), typeof(AudioClip), typeof(Material), typeof(Shader), typeof(Font), typeof(Mesh), typeof(AnimationClip), typeof(RuntimeAnimatorController) };
        internal static bool IsArt(Type t) => s_Art.Any(a => a.IsAssignableFrom(t) || t.IsAssignableFrom(a) && t != typeof(Object));

        internal static void Reset() { s_ByPath.Clear(); s_Loaded = false; }

        public static void Register(string path, Object asset)
        {
            s_ByPath[path] = asset;
            var name = path.Split('/').Last();
            if (!s_ByPath.ContainsKey(name)) s_ByPath[name] = asset;
        }

        static Object Lookup(string path, Type type)
        {
            if (s_ByPath.TryGetValue(path, out var o) && o && type.IsInstanceOfType(o)) return o;
            if (s_ByPath.TryGetValue(path.Split('/').Last(), out o) && o && type.IsInstanceOfType(o)) return o;
            if (type.IsSubclassOf(typeof(Component)) && Lookup(path, typeof(GameObject)) is GameObject go) return go.GetComponent(type);
            // Assets of other types may share the name (a dialogue and an NPC, an icon and an action).
            return s_ByPath.FirstOrDefault(p => p.Key.EndsWith("/" + path) && p.Value && type.IsInstanceOfType(p.Value)).Value;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            EnsureLoaded();
            var o = Lookup(path, type);
            if (o == null && Provider != null)
            {
                var made = Provider(path, type);
                if (made) { if (Lookup(path, made.GetType()) == null) Register(path, made); o = Lookup(path, type); }
            }
            if (o == null && IsArt(type) && !type.IsAbstract)
            {
                o = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
                o.name = path.Split('/').Last();
                Register(path, o);
            }
            return o;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var r = new ResourceRequest { asset = Load<T>(path) };
            r.Complete();
            return r;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            EnsureLoaded();
            var prefix = path.TrimEnd('/') + "/";
            return s_ByPath.Where(p => p.Key.StartsWith(prefix) && p.Value is T).Select(p => (T)p.Value).Distinct().ToArray();
        }
        public static Object[] LoadAll(string path) => LoadAll<Object>(path);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { EnsureLoaded(); return Object.AllLive.OfType<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { EnsureLoaded(); return Object.AllLive.Where(type.IsInstanceOfType).ToArray(); }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static void UnloadAsset(Object asset) { }

        /// <summary>Loads every file under Root once: all assets are made, then filled, then awakened, as Unity loads referenced assets.</summary>
        public static void EnsureLoaded()
        {
            if (s_Loaded || s_Loading) return;
            s_Loading = true;
            try
            {
                Root = Root ?? Path.Combine(Application.dataPath, "Resources");
                if (!Directory.Exists(Root)) return;
                var pending = new List<(Object asset, JObject json)>();
                foreach (var file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                    var folder = Path.GetDirectoryName(rel)?.Replace('\\', '/');
                    var baseName = Path.GetFileNameWithoutExtension(rel);
                    string Full(string n) => string.IsNullOrEmpty(folder) ? n : folder + "/" + n;
                    if (!file.EndsWith(".json"))
                    {
                        Register(Full(baseName), new TextAsset(File.ReadAllText(file)) { name = baseName });
                        continue;
                    }
                    var token = JToken.Parse(File.ReadAllText(file));
                    foreach (JObject j in token is JArray arr ? arr.Children<JObject>().ToArray() : new[] { (JObject)token })
                    {
                        var type = EngineLoop.FindType((string)j["$type"]) ?? throw new InvalidDataException(file + ": unknown $type " + j["$type"]);
                        var name = (string)j["name"] ?? baseName;
                        var asset = (Object)Activator.CreateInstance(type, true);
                        asset.name = name;
                        Register(Full(name), asset);
                        if (!(asset is Component) && !(asset is GameObject)) pending.Add((asset, j));
                    }
                }
                s_Loaded = true;
                var serializer = AssetJson.Serializer();
                foreach (var (asset, json) in pending)
                {
                    json.Remove("$type"); json.Remove("name");
                    using (var reader = json.CreateReader()) serializer.Populate(reader, asset);
                    Serialized.FillDefaults(asset);
                }
                foreach (var (asset, _) in pending) (asset as ScriptableObject)?.Awaken();
            }
            finally { s_Loading = false; s_Loaded = true; }
        }
    }

    /// <summary>Newtonsoft settings that read assets the way Unity's serializer sees them.</summary>
    public static class AssetJson
    {
        // A dictionary keyed by assets (e.g. a job's stock) names each key, as a reference is named.
        static AssetJson() => System.ComponentModel.TypeDescriptor.AddAttributes(typeof(Object), new System.ComponentModel.TypeConverterAttribute(typeof(KeyConverter)));

        class KeyConverter : System.ComponentModel.TypeConverter
        {
            readonly Type m_Type;
            public KeyConverter(Type type) { m_Type = type; }
            public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext c, Type t) => t == typeof(string);
            public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext c, Type t) => false;
            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext c, System.Globalization.CultureInfo culture, object v) => Resources.Load((string)v, m_Type);
        }

        public static JsonSerializer Serializer() => JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            Converters = { new ObjectReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        });

        class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serialized.Fields(objectType).Cast<MemberInfo>().ToList();
            protected override IValueProvider CreateMemberValueProvider(MemberInfo member) => new ReflectionValueProvider(member);
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Writable = true; p.Readable = true;
                p.PropertyName = Serialized.MemberName(member);
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => Serialized.New(objectType);
                return c;
            }
        }

        /// <summary>A reference to a Unity object is its name; a plain object may name its class in "$type".</summary>
        class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanWrite => false;
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t) || (t.IsClass && t != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(t) && (t.IsAbstract || t.IsInterface));
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer s)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (reader.TokenType == JsonToken.String)
                {
                    var o = Resources.Load((string)reader.Value, t);
                    if (o == null) Debug.LogError("Missing asset '" + reader.Value + "' of type " + t.Name);
                    return o;
                }
                var j = JObject.Load(reader);
                var type = j["$type"] != null ? EngineLoop.FindType((string)j["$type"]) : t;
                var name = (string)j["name"];
                j.Remove("$type");
                if (typeof(Object).IsAssignableFrom(type)) j.Remove("name");
                var inst = Serialized.New(type);
                using (var r = j.CreateReader()) s.Populate(r, inst);
                Serialized.FillDefaults(inst);
                if (inst is Object uo && name != null) uo.name = name;
                (inst as ScriptableObject)?.Awaken();
                return inst;
            }
        }
    }
}
