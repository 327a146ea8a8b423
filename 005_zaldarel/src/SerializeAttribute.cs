using System;

namespace zaldarel
{
    /// <summary>
    /// Marks the fields and properties that Serialization.Serialize.ByMember writes, and the
    /// constructor that ByInterface prefers when a type offers several stored forms.
    /// </summary>
    public class Serialize : Attribute
    {
        /// <summary>
        /// Type of a value whose concrete type is chosen only when it is read back: the
        /// serializers treat it like object and hand back their raw holder.
        /// </summary>
        public interface Object
        {
            object To(Type type);
            T To<T>();
            void To(Type type, ref object o);
        }

        /// <summary>
        /// A format's raw holder of such a value (Binary.Object, Json.Object).
        /// </summary>
        public interface IObject : Object
        {
        }
    }
}
