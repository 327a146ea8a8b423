using System;
using System.Collections.Generic;

namespace zaldarel
{
    /// <summary>
    /// A type stored as a sequence of (value, type) elements. Serialization.Serialize.ByInterface
    /// reads it back through the type's constructor taking IEnumerator&lt;IElementDeserializer&gt;.
    /// </summary>
    public interface ISerializeAsArray : ISerializeAsType<IEnumerable<(object, Type)>>
    {
    }
}
