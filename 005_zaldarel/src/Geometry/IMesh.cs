/*
 * Declares a read-only mesh over comparable T: vertices, triangles as index triples and as
 * objects, count, volume, a reversed form and a completeness flag.
 */
using System;
using zaldarel.Geometry;
using zaldarel.Geometry.Triangle;

namespace zaldarel.Geometry
{
	public interface IMesh<T> where T : IComparable<T>
	{
		Vector<T>[] Vertex { get; }
		(int A, int B, int C)[] TriangleVertex { get; }
		Triangle<T>[] Triangle { get; }
		int Count { get; }
		T Volume { get; }
		IMesh<T> Reversed { get; }
		bool IsComplete{ get; }
	}
}
