/*
 * A list that keeps only the first value for each key produced by ValueToKey, plus a dictionary
 * for lookup by key.
 */
using System;
using System.Collections.Generic;

namespace zaldarel.IMU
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
        /// Hides rather than overrides List&lt;T&gt;.Add, so only calls made through a Map
        /// reference are de-duplicated; a repeated key is ignored without notice.
        /// </summary>
        public new void Add(T value)
        {
            var k = ValueToKey(value);
            if(!Dictionary.ContainsKey(k))
            {
                Dictionary.Add(k, value);
                base.Add(value);
            }
        }
    }
}
