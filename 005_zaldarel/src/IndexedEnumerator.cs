using System.Collections;
using System.Collections.Generic;

namespace zaldarel
{
    /// <summary>
    /// Enumerates 0..Count-1 of an IIndexedEnumerable; Count is read on each step.
    /// </summary>
    public class IndexedEnumerator<TCollection, T> : IEnumerator<T> where TCollection : IIndexedEnumerable<T>
    {
        readonly TCollection Collection;
        int Index = -1;
        public IndexedEnumerator(TCollection collection) => Collection = collection;
        public T Current => Collection[Index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++Index < Collection.Count;
        public void Reset() => Index = -1;
        public void Dispose() => Reset();
    }
}
