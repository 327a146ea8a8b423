using System;

namespace zaldarel.Serialization
{
    public interface ISerializerGenerator
    {
        /// <summary>
        /// Returns (priority, serializer) for the type, where a lower priority is a better match,
        /// or (-1, null) when this generator cannot handle it.
        /// </summary>
        (int, ISerializeAs) Generate(Type type);
    }
}
