using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Num;

namespace zaldarel.Geometry
{
	/// <summary>
	/// Flat polygon: its vertex loop, whose indexes wrap, the holes cut out of it, and its triangles.
	/// </summary>
	public interface IPolygon<T> : IIndexedEnumerable<Vector<T>> where T : IComparable<T>
	{
		Vector<T>[] Vertex { get; }
		IEnumerable<IPolygon<T>> Hole { get; }
		IEnumerable<Triangle<T>> Triangle { get; }
		/// <summary>
		/// Newell's normal, the sum of the normals of the edges seen from the origin: it points the
		/// way of the winding and is twice the area long.
		/// </summary>
		Vector<T> Normal => Count.Range().Select(i => this[i].NormalNonNormalized(this[i + 1])).Aggregate(Vector<T>.Zero, (sum, n) => sum + n);
		/// <summary>
		/// Each edge from vertex i to i + 1; forward when it runs from the smaller vertex to the larger.
		/// </summary>
		IEnumerable<(Line<T> line, bool forward, int vertex)> VertexLine => Count.Range().Select(i => (new Line<T>(this[i], this[i + 1]), this[i].CompareTo(this[i + 1]) < 0, i));
		/// <summary>
		/// The vertex at index along the winding seen from normal: the stored order when normal faces
		/// the polygon's way, the reverse order otherwise.
		/// </summary>
		Vector<T> this[Vector<T> normal, int index] => this[normal.Dot(Normal).CompareTo(Num<T>.Zero) < 0 ? -index : index];
	}
}
