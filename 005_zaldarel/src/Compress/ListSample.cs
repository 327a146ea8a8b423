/*
 * Keeps a sample as a plain list in which default entries are holes left by Remove. Looking up an
 * unknown value fills the first hole before appending, and Remove shrinks the list only by
 * trimming trailing holes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.Compress
{
	public class ListSample<T> : ISample<T>, ISerializeAsArray, ISerializeAsType<IEnumerable<(object, System.Type)>>
	{
		//内部添加删除均不shrink，除了Remove的结尾。
		public List<T> List;
		IEnumerable<(object, Type)> ISerializeAsType<IEnumerable<(object, Type)>>.Serialize()
		{
			foreach (var i in List)
				yield return (i, typeof(T));
		}

		public ListSample(IEnumerator<IElementDeserializer> e)
		{
			List = new List<T>();
			//如果对象序列化失败（为sample中一个default）则为default
			while (e.MoveNext()) List.Add(e.Current.DeserializeNew<T>());
		}
		public T[] Sample { get => List.ToArray(); protected set => List = value.ToList(); }

		public void Clear() => List = new List<T>();
		public ListSample() => List = new List<T>();
		public ListSample(T[] Sample) => this.Sample = Sample;
		public T this[int i] => List[i];

		public int this[T value]
		{
			get
			{
				if (value.IsDefault()) return -1;
				var jj = List.IndexOf(value);
				// An unknown value first takes the lowest-index default slot and is appended only
				// when there is none, so indexes already handed out stay valid.
				if (jj == -1)
				{
					//如果有element已经被删除，那么补到它身上
					foreach (var i in List.Index())
						if (List[i].IsDefault())
						{
							List[i] = value;
							return i;
						}
					if (jj == -1)
					{
						jj = List.Count;
						List.Add(value);
					}
				}
				return jj;
			}
		}
		public void Remove(IEnumerable<int> Is)
		{
			foreach (var i in Is) List[i] = default;
			//然后Remove结尾处的default
			int str;
			// Walks back to the last non-default entry: [a, b, default] stops at 1, str becomes 2
			// and one entry is removed, while an all-default list ends with str 0 and is emptied.
			for (str = List.Count - 1; str >= 0; str--)
				if (!List[str].IsDefault()) break;
			str++;
			var j = List.Count - str;
			if (j > 0) List.RemoveRange(str, List.Count - str);
		}
	}
}
