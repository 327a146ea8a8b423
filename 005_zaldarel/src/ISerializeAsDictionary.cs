using System;
using System.Collections.Generic;

namespace zaldarel
{
    /// <summary>
    /// A type stored as (key, key type, value, value type) entries, read back through its
    /// constructor taking IEnumerator&lt;(IElementDeserializer, IElementDeserializer)&gt;.
    /// </summary>
    public interface ISerializeAsDictionary : ISerializeAsType<IEnumerable<(object, Type, object, Type)>>
    {
    }
}
