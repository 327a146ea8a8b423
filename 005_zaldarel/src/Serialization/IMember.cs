using System;

namespace zaldarel.Serialization
{
    /// <summary>
    /// A field or property as the serializer sees it: a key, a declared type and access to it.
    /// </summary>
    public interface IMember
    {
        string Name { get; }
        Type Type { get; }
        object Get(object o);
        void Set(object o, object value);
    }
}
