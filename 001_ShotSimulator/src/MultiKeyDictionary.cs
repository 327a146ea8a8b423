/*
 * Maps a first key to an inner dictionary keyed by a second key. Reading the outer indexer creates
 * and stores an empty inner dictionary for an unknown first key.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key)) Add(key, new Dictionary<T2, T3>());
            TryGetValue(key, out var innerValue);
            return innerValue;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        // On a missing first key the out value is null, so the pair is reported absent without
        // adding an entry.
        TryGetValue(key1, out var innerValue);
        if (innerValue == null) return false;
        return innerValue.ContainsKey(key2);
    }
}
