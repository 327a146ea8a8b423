using System.Collections;
using System.Collections.Generic;

namespace zaldarel
{
    /// <summary>
    /// Base of a collection read through Count and an indexer; enumeration walks the indexes.
    /// </summary>
    public abstract class IndexedEnumerable<T> : IIndexedEnumerable<T>
    {
        public abstract int Count { get; }
        public abstract T this[int index] { get; set; }
        public IEnumerator<T> GetEnumerator() => new IndexedEnumerator<IndexedEnumerable<T>, T>(this);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
