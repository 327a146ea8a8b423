using System;
using System.Linq;

namespace zaldarel.Geometry
{
	/// <summary>
	/// A shape given by its vertices. Two shapes of the same kind are equal when their vertices are
	/// equal in order; the subclasses keep the vertices in a canonical order for that.
	/// </summary>
	public abstract class Geometry<TSelf, T> : IndexedEnumerable<Vector<T>> where TSelf : Geometry<TSelf, T> where T : IComparable<T>
	{
		/// <summary>
		/// Cached hash; a subclass clears it when a vertex changes.
		/// </summary>
		protected int? HashCode;
		public override int GetHashCode() => HashCode ??= this.Aggregate(17, (hash, v) => hash * 31 + v.GetHashCode());
		public override bool Equals(object o) => o is TSelf b && b.Count == Count && this.SequenceEqual(b);
	}
}
