using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.Geometry
{
	/// <summary>
	/// Convex polygon without holes; it is cut into triangles as a fan from its first vertex.
	/// </summary>
	public class SimpleConvexPolygon<T> : Polygon<T> where T : IComparable<T>
	{
		public SimpleConvexPolygon(List<Vector<T>> Vertex) : base(Vertex) { }
		public override IEnumerable<Triangle<T>> Triangle => Enumerable.Range(1, Count - 2).Select(i => new Triangle<T>(Vertex[0], Vertex[i], Vertex[i + 1]));
	}
}
