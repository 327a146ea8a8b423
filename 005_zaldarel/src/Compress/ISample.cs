/*
 * Declares a sample array with lookup between values and their indices, removal by index and
 * clearing.
 */
using System.Collections.Generic;

namespace zaldarel.Compress {
    public interface ISample<T> {
        int this[T value] { get; }
        T this[int i] { get; }
        void Remove(IEnumerable<int> Is);
        T[] Sample{get;}
        void Clear();
    }
}
