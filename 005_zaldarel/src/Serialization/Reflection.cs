using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace zaldarel.Serialization
{
    public static class Reflection
    {
        /// <summary>
        /// The T of the IEnumerable&lt;T&gt; that the type is or implements, or null. For
        /// example int for int[] and List&lt;int&gt;, KeyValuePair&lt;K, V&gt; for a dictionary.
        /// </summary>
        public static Type EnumerateItemType(Type type)
            => (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
                ?.GetGenericArguments()[0];

        public static Type DeclaringType(FieldInfo field) => field.DeclaringType;
    }
}
