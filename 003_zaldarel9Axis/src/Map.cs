/*
 * List that also records each value under a key derived by ValueToKey. Add skips values whose key
 * is already present, so the list keeps the first value per key in insertion order.
 */
using System;
using System.Collections.Generic;

namespace zaldarel._9Axis
{
    public class Map<TKey, T> : List<T>
    {
        public Dictionary<TKey, T> Dictionary;
        public Func<T, TKey> ValueToKey;
        public Map(Func<T, TKey> ValueToKey)
        {
            Dictionary = new Dictionary<TKey, T>();
            this.ValueToKey = ValueToKey;
        }
        /// <summary>
        /// Add if Not Contains Key
        /// </summary>
        public new void Add(T value)
        {
            var key = ValueToKey(value);
            if (!Dictionary.ContainsKey(key))
            {
                Dictionary.Add(key, value);
                base.Add(value);
            }
        }
    }
}
