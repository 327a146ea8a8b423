/*
 * Extends IEnumerable<T> with a count and a read-only integer indexer.
 */
using System.Collections.Generic;

namespace zaldarel
{
	public interface IIndexedEnumerable<T> : IEnumerable<T>
	{
		int Count{get;}
		T this[int index]{get;}
	}
}
