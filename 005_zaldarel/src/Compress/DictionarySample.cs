/*
 * Stores a sample as an index-to-value map plus a set of freed indexes, so its logical length is
 * SampleMap.Count + Removed.Count and default values mark gaps. Looking up a new value reuses a
 * freed index before growing the sample. Remove frees indexes and trims the freed ones at the end.
 * Serialization and the Sample getter both expand gaps back to default.
 */
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.Compress
{
	public class DictionarySample<T> : ISample<T>, ISerializeAsArray, ISerializeAsType<IEnumerable<(object, System.Type)>>
	{
		public BiDictionary<int, T> SampleMap;
		/// <summary>If an element is Removed, it's index is kept until the last element is removed. After all segments at end are removed, these removed indexes are also removed from <see cref="Removed"/></summary>
		public HashSet<int> Removed;
		IEnumerable<(object, System.Type)> ISerializeAsType<IEnumerable<(object, System.Type)>>.Serialize()
		{
			// Writes one entry per logical index, with default for freed ones, so indexes survive
			// a round trip through the deserializing constructor.
			foreach (var i in Extension.Range(SampleMap.Count + Removed.Count))
			{
				yield return (SampleMap.ContainsKey(i) ? SampleMap[i] : default, typeof(T));
			}
		}

		public DictionarySample(IEnumerator<IElementDeserializer> e)
		{
			SampleMap = new();
			Removed = new();
			int i = 0;
			while (e.MoveNext())
			{
				var itr = e.Current;
				var t = itr.DeserializeNew<T>();
				if (t.IsDefault()) Removed.Add(i);
				else SampleMap.Add(i, t);
				i++;
			}
		}
		public T[] Sample
		{
			get
			{
				var result = new T[SampleMap.Count + Removed.Count];
				foreach (var pair in SampleMap) result[pair.Key] = pair.Value;
				return result;
			}
			protected set
			{
				SampleMap = new();
				Removed = new();
				foreach (var i in value.Index())
				{
					if (value[i].IsDefault()) Removed.Add(i);
					else SampleMap.Add(i, value[i]);
				}
			}
		}

		public void Clear()
		{
			SampleMap = new();
			Removed = new();
		}
		public DictionarySample() => Clear();
		public DictionarySample(T[] Sample) => this.Sample = Sample;
		public T this[int i] => SampleMap[i];

		public int this[T value]
		{
			get
			{
				if (value.IsDefault()) return -1;
				else if (SampleMap.ContainsValue(value)) return SampleMap[value];
				else
				{
					// Reuses an arbitrary freed index, since HashSet order is unspecified; with
					// none free, SampleMap.Count equals the logical length, so the value is
					// appended.
					var i = Removed.Count > 0 ? Removed.First() : SampleMap.Count;
					if (Removed.Count > 0) Removed.Remove(i);
					SampleMap.Add(i, value);
					return i;
				}
			}
		}
		public void Remove(IEnumerable<int> Is)
		{
			Removed.AddRange(Is);
			foreach (var i in Is) SampleMap.Remove(i);
			// Drops freed indexes from the end only: with length 4 and Remove([3, 1]), Removed
			// becomes {1, 3}, index 3 is trimmed and index 2 stops the loop, leaving length 3.
			for (int i = SampleMap.Count + Removed.Count - 1; i >= 0; i--) if (Removed.Contains(i)) Removed.Remove(i); else break;
		}
	}
}
