using System.Collections;
using System.Collections.Generic;

namespace zaldarel.Geometry2D.Float
{
	/// <summary>
	/// Base of the 2D float shapes: a fixed number of vertices read through the indexer. Two shapes
	/// are equal when their vertices are equal in order; the hash is cached in HashCode, which the
	/// shapes clear whenever a vertex changes.
	/// </summary>
	public abstract class Geometry<TSelf> : IEnumerable<Vector> where TSelf : Geometry<TSelf>
	{
		public abstract int Count { get; }
		public abstract Vector this[int index] { get; set; }
		protected int? HashCode;
		/// <summary>
		/// The first edge, vertex 0 to vertex 1, turned 90 degrees counter-clockwise; it points
		/// inwards for a counter-clockwise (y-up) shape.
		/// </summary>
		public Vector NormalNonNormalized => new Vector(this[0].y - this[1].y, this[1].x - this[0].x);
		public IEnumerator<Vector> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		public override bool Equals(object o)
		{
			if (o is not TSelf b || b.Count != Count) return false;
			for (int i = 0; i < Count; i++)
				if (this[i] != b[i]) return false;
			return true;
		}
		public override int GetHashCode()
		{
			if (HashCode == null)
			{
				var hash = Count;
				for (int i = 0; i < Count; i++)
					hash = hash * 31 + this[i].GetHashCode();
				HashCode = hash;
			}
			return HashCode.Value;
		}
		public static bool operator ==(Geometry<TSelf> a, Geometry<TSelf> b) => a is null ? b is null : a.Equals(b);
		public static bool operator !=(Geometry<TSelf> a, Geometry<TSelf> b) => !(a == b);
	}
}
