// Stand-in for FullSerializer (fsSerializer, fsResult, fsData, fsJsonParser, fsJsonPrinter, fsIgnore) on Newtonsoft.Json:
// values come back as the same .NET types they were saved as.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace FullSerializer
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute { }

    public sealed class fsData
    {
        internal readonly JToken Token;
        internal fsData(JToken token) { Token = token; }
    }

    /// <summary>A serializer call's result; AssertSuccess throws on a failure.</summary>
    public struct fsResult
    {
        string m_Error;
        public static readonly fsResult Success = new fsResult();
        public static fsResult Fail(string error) => new fsResult { m_Error = error };
        public bool Failed => m_Error != null;
        public bool Succeeded => m_Error == null;
        public fsResult AssertSuccess() => Failed ? throw new Exception(m_Error) : this;
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string input)
        {
            using var reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None };
            return new fsData(JToken.ReadFrom(reader));
        }
    }

    public static class fsJsonPrinter
    {
        public static void CompressedJson(fsData data, TextWriter outputStream) => outputStream.Write(data.Token.ToString(Formatting.None));
    }

    /// <summary>
    /// Serializes public fields, [SerializeField] fields and properties with a public getter and any setter, skipping
    /// [fsIgnore], [NonSerialized] and delegates. A value in an object slot is written as {"$type": name, "$content": value};
    /// a derived object in a typed slot carries "$type" among its fields. Type names are full names without assemblies.
    /// Failures are logged and reported by a failed fsResult, as FullSerializer reports them instead of throwing.
    /// </summary>
    public class fsSerializer
    {
        static readonly Resolver s_Resolver = new Resolver();
        readonly JsonSerializer m_Json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = s_Resolver,
            SerializationBinder = new Binder(),
            TypeNameHandling = TypeNameHandling.Auto,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
        });

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            try
            {
                var writer = new JTokenWriter();
                m_Json.Serialize(writer, instance, typeof(T));
                data = new fsData(writer.Token);
                return fsResult.Success;
            }
            catch (Exception e)
            {
                Debug.LogError("fsSerializer: " + e.Message);
                data = new fsData(JValue.CreateNull());
                return fsResult.Fail("fsSerializer: " + e.Message);
            }
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            try
            {
                instance = data.Token.ToObject<T>(m_Json);
                return fsResult.Success;
            }
            catch (Exception e)
            {
                Debug.LogError("fsSerializer: " + e.Message);
                return fsResult.Fail("fsSerializer: " + e.Message);
            }
        }

        sealed class Typed : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(object);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("$type");
                writer.WriteValue(Binder.Name(value.GetType()));
                writer.WritePropertyName("$content");
                serializer.Serialize(writer, value, value.GetType());
                writer.WriteEndObject();
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var j = JObject.Load(reader);
                return j["$content"].ToObject(Binder.Resolve((string)j["$type"]), serializer);
            }
        }

        sealed class Resolver : DefaultContractResolver
        {
            static readonly Typed s_Typed = new Typed();
            const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            static bool Skipped(MemberInfo m) => m.IsDefined(typeof(fsIgnoreAttribute), true) || m is FieldInfo f && f.IsNotSerialized;

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(Declared)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !Skipped(f))
                        .Concat<MemberInfo>(t.GetProperties(Declared)
                            .Where(p => p.GetMethod != null && p.GetMethod.IsPublic && p.SetMethod != null && p.GetIndexParameters().Length == 0 && !Skipped(p))));
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new ReflectionValueProvider(member);
                if (p.PropertyType == typeof(object)) p.Converter = s_Typed;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }

            protected override JsonArrayContract CreateArrayContract(Type objectType)
            {
                var c = base.CreateArrayContract(objectType);
                if (c.CollectionItemType == typeof(object)) c.ItemConverter = s_Typed;
                return c;
            }

            protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
            {
                var c = base.CreateDictionaryContract(objectType);
                if (c.DictionaryValueType == typeof(object)) c.ItemConverter = s_Typed;
                return c;
            }
        }

        sealed class Binder : ISerializationBinder
        {
            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = Name(serializedType);
            }
            public Type BindToType(string assemblyName, string typeName) => Resolve(typeName);

            // e.g. System.Collections.Generic.Dictionary`2[[System.String],[KB+KeyTypes]] or System.String[]
            internal static string Name(Type t) =>
                t.IsArray ? Name(t.GetElementType()) + "[]"
                : t.IsGenericType ? t.GetGenericTypeDefinition().FullName + "[" + string.Join(",", t.GetGenericArguments().Select(a => "[" + Name(a) + "]")) + "]"
                : t.FullName;

            internal static Type Resolve(string name)
            {
                if (name.EndsWith("[]")) return Resolve(name[..^2]).MakeArrayType();
                int b = name.IndexOf('[');
                if (b < 0) return EngineLoop.FindType(name) ?? throw new JsonSerializationException("Unknown type " + name);
                var args = new List<Type>();
                for (int i = b + 1, depth = 0, start = 0; i < name.Length - 1; i++)
                {
                    if (name[i] == '[' && depth++ == 0) start = i + 1;
                    else if (name[i] == ']' && --depth == 0) args.Add(Resolve(name[start..i]));
                }
                return Resolve(name[..b]).MakeGenericType(args.ToArray());
            }
        }
    }
}
