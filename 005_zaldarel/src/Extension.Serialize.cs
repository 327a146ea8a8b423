using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using zaldarel.Serialization;

namespace zaldarel
{
    public static partial class Extension
    {
        /// <summary>
        /// JSON text of o, written as type (default: the runtime type of o). With
        /// PrintFieldViaProperty the object is written as its public read-write properties, that
        /// is its fields as the properties show them (Line gives {"A":..,"B":..}), for ToString.
        /// </summary>
        public static string ToJson(this object o, Type type = null, bool Indent = false, bool PrintFieldViaProperty = false)
        {
            if (!PrintFieldViaProperty || o == null) return Json.Serializer[type ?? o.GetType()].Serialize(o, Indent);
            var properties = (type ?? o.GetType()).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(i => i.CanRead && i.CanWrite && i.GetIndexParameters().Length == 0);
            return "{" + string.Join(",", properties.Select(i => i.Name.ToJson() + ":" + i.GetValue(o).ToJson(i.PropertyType))) + "}";
        }
        public static void ToJson(this object o, System.IO.Stream s, Type type = null, bool Indent = false)
            => Json.Serializer[type ?? o.GetType()].Serialize(o, s, Indent);
        public static T FromJson<T>(this System.IO.Stream s) => (T)Json.Serializer[typeof(T)].Deserialize(s);

        /// <summary>
        /// Binary form of o, written as type (default T). A long gives its 8 bytes, high byte
        /// first.
        /// </summary>
        public static byte[] ToByte<T>(this T o, Type type = null) => Binary.Serializer[type ?? typeof(T)].Serialize(o);
        public static void ToByte(this object o, System.IO.Stream s, Type type = null) => Binary.Serializer[type ?? o.GetType()].Serialize(o, s);
        public static T FromByte<T>(this IEnumerable<byte> b) => (T)Binary.Serializer[typeof(T)].Deserialize(b as byte[] ?? b.ToArray());
        public static T FromByte<T>(this System.IO.Stream s) => (T)Binary.Serializer[typeof(T)].Deserialize(s);

        public static string ToBase64(this IEnumerable<byte> b) => Convert.ToBase64String(b as byte[] ?? b.ToArray());
        /// <summary>
        /// Null (a JSON null read by Json's byte[] reader) gives null.
        /// </summary>
        public static byte[] FromBase64(this string s) => s == null ? null : Convert.FromBase64String(s);

        public static T DeserializeNew<T>(this IElementDeserializer e) => (T)e.DeserializeNew(typeof(T));

        /// <summary>
        /// The name as written in the source: the backing field of an auto-property gives the
        /// property's name.
        /// </summary>
        public static string DeclaringName(this MemberInfo member)
            => member.Name.StartsWith("<") && member.Name.EndsWith(">k__BackingField")
                ? member.Name.Substring(1, member.Name.IndexOf('>') - 1) : member.Name;

        /// <summary>
        /// Whether a value of the type can be null: reference types and Nullable&lt;T&gt;.
        /// </summary>
        public static bool IsNullable(this Type type) => !type.IsValueType || Nullable.GetUnderlyingType(type) != null;

        /// <summary>
        /// The type with this full name, looked up in every loaded assembly.
        /// </summary>
        public static Type ToType(this string name)
            => Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(i => i.GetType(name)).FirstOrDefault(i => i != null);

        /// <summary>
        /// Everything from the current position to the end.
        /// </summary>
        public static byte[] Read(this System.IO.Stream s)
        {
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }
        /// <summary>
        /// Exactly count bytes; a shorter stream throws EndOfStreamException.
        /// </summary>
        public static byte[] Read(this System.IO.Stream s, int count)
        {
            var b = new byte[count];
            s.ReadExactly(b);
            return b;
        }
        public static void Write(this System.IO.Stream s, IEnumerable<byte> bytes)
        {
            var b = bytes as byte[] ?? bytes.ToArray();
            s.Write(b, 0, b.Length);
        }
    }
}
