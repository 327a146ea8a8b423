using System;
using System.Collections.Concurrent;
using System.Linq;

namespace zaldarel.Serialization
{
    /// <summary>
    /// Gives the stored form of each type, built once by the generator with the lowest priority;
    /// on a tie the earlier generator in the list wins.
    /// </summary>
    public class Serializer
    {
        private readonly ISerializerGenerator[] Generators =
            { new Serialize.ByInterface(), new Serialize.ByMember(), new Serialize.ByEnumerator(), new Serialize.ByType() };
        private readonly ConcurrentDictionary<Type, ISerializeAs> Cache = new ConcurrentDictionary<Type, ISerializeAs>();

        public ISerializeAs this[Type type] => Cache.GetOrAdd(type, t =>
            Generators.Select(i => i.Generate(t)).Where(i => i.Item1 >= 0).OrderBy(i => i.Item1).Select(i => i.Item2).FirstOrDefault()
            ?? throw new Exception("zaldarel Serializer: Cannot Generate Serializer For " + t));
    }
}
