using System.Collections.Generic;

namespace zaldarel
{
    /// <summary>
    /// Values kept in ascending order; equal values may repeat.
    /// </summary>
    public class SortedList<T>
    {
        readonly List<T> List = new List<T>();

        public int Count => List.Count;

        public void Add(T v)
        {
            var i = List.BinarySearch(v);
            List.Insert(i < 0 ? ~i : i, v);
        }

        public void RemoveAt(int index) => List.RemoveAt(index);
        /// <summary>The smallest value.</summary>
        public T First() => List[0];
        /// <summary>The largest value.</summary>
        public T Last() => List[List.Count - 1];
    }
}
