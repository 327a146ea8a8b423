using System.Collections.Generic;

namespace zaldarel
{
    /// <summary>
    /// A first-in first-out queue whose items can also be read in sorted order: [i] is the i-th smallest.
    /// </summary>
    public class SortedQueue<T>
    {
        protected Queue<T> Queue = new Queue<T>();
        protected List<T> Sorted = new List<T>();
        public int Count => Queue.Count;
        public T this[int i] => Sorted[i];
        public void Enqueue(T item)
        {
            Queue.Enqueue(item);
            var i = Sorted.BinarySearch(item);
            Sorted.Insert(i < 0 ? ~i : i, item);
        }
        /// <summary>
        /// Removes and returns the oldest item.
        /// </summary>
        public T Dequeue()
        {
            var item = Queue.Dequeue();
            Sorted.RemoveAt(Sorted.BinarySearch(item));
            return item;
        }
    }
}
