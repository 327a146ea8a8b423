// Stand-in for the Unity engine's JsonUtility (UnityEngine), backed by Newtonsoft.Json: like Unity it reads and
// writes the fields Unity serializes (public or [SerializeField], not [NonSerialized]) and no properties.
// FromJsonOverwrite replaces the lists and arrays the JSON names, as Unity does. Each object held by a
// [SerializeReference] field or list carries "m_Script": the simple name of its class (a subclass of the
// declared type), as the Resources ScriptableObject assets name theirs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> properties = new List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Readonly fields and Dictionary fields pass this filter and are read and
                        // written here. Unity's serializer skips readonly fields and does not
                        // serialize dictionaries at all.
                        if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true))) continue;
                        if (properties.Any(p => p.PropertyName == f.Name)) continue;
                        JsonProperty property = CreateProperty(f, memberSerialization);
                        property.Readable = true;
                        property.Writable = true;
                        bool collection = typeof(IList).IsAssignableFrom(f.FieldType);
                        if (collection) property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                        if (f.IsDefined(typeof(SerializeReference), true))
                        {
                            if (collection) property.ItemConverter = new ScriptConverter();
                            else property.Converter = new ScriptConverter();
                        }
                        properties.Add(property);
                    }
                }
                return properties;
            }
        }

        // Reads and writes an object as the class its "m_Script" names.
        sealed class ScriptConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return true; }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                JObject json = JObject.Load(reader);
                string script = (string)json["m_Script"];
                Type type = script == null ? objectType : ScriptClass(script, objectType);
                if (type == null || type.IsAbstract) return null;
                object value = Activator.CreateInstance(type, true);
                serializer.Populate(json.CreateReader(), value);
                return value;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                JObject json = JObject.FromObject(value, serializer);
                json.AddFirst(new JProperty("m_Script", value.GetType().Name));
                json.WriteTo(writer);
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        static readonly Dictionary<KeyValuePair<string, Type>, Type> s_ScriptClasses = new Dictionary<KeyValuePair<string, Type>, Type>();

        // The class of that simple name that baseType accepts, from the loaded assemblies; null if none.
        internal static Type ScriptClass(string name, Type baseType)
        {
            KeyValuePair<string, Type> key = new KeyValuePair<string, Type>(name, baseType);
            if (s_ScriptClasses.TryGetValue(key, out Type found)) return found;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                found = found ?? types.FirstOrDefault(t => t.Name == name && baseType.IsAssignableFrom(t));
            }
            s_ScriptClasses[key] = found;
            return found;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // A type derived from Object is built here like any other class. Unity's FromJson
            // instead throws an ArgumentException for MonoBehaviour and ScriptableObject types.
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
