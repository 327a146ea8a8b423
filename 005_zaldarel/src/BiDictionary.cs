using System.Collections;
using System.Collections.Generic;

namespace zaldarel
{
    /// <summary>
    /// Two-way map: this[key] gives the value and this[value] gives the key, both by hash lookup.
    /// </summary>
    public class BiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        readonly Dictionary<TKey, TValue> Forward = new Dictionary<TKey, TValue>();
        readonly Dictionary<TValue, TKey> Backward = new Dictionary<TValue, TKey>();

        public int Count => Forward.Count;
        public TValue this[TKey key] => Forward[key];
        public TKey this[TValue value] => Backward[value];
        public bool ContainsKey(TKey key) => Forward.ContainsKey(key);
        public bool ContainsValue(TValue value) => Backward.ContainsKey(value);

        /// <summary>Throws, as Dictionary.Add does, when the key or the value is already there.</summary>
        public void Add(TKey key, TValue value)
        {
            Backward.Add(value, key);
            Forward.Add(key, value);
        }

        public bool Remove(TKey key)
        {
            if (!Forward.Remove(key, out var value)) return false;
            return Backward.Remove(value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Forward.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
