using System;
using System.Collections.Generic;

namespace zaldarel.Geometry
{
	/// <summary>
	/// Triangle whose vertices are rotated so the smallest comes first, keeping the winding, so equal
	/// triangles compare and hash alike. Indexes wrap.
	/// </summary>
	public class Triangle<T> : Geometry<Triangle<T>, T>, IPolygon<T> where T : IComparable<T>
	{
		protected Vector<T> _A;
		protected Vector<T> _B;
		protected Vector<T> _C;
		public Vector<T> A => _A;
		public Vector<T> B => _B;
		public Vector<T> C => _C;
		public Line<T> AB => new Line<T>(_A, _B);
		public Line<T> BC => new Line<T>(_B, _C);
		public Line<T> CA => new Line<T>(_C, _A);
		/// <summary>
		/// Normal of the winding A, B, C under the chosen coordinate system, twice the area long.
		/// </summary>
		public Vector<T> NormalNonNormalized => _A.NormalNonNormalized(_B, _C);
		public bool IsCollinear => NormalNonNormalized == Vector<T>.Zero;
		/// <summary>
		/// The plane through A facing along the normal.
		/// </summary>
		public RayPlane<T> Plane => new RayPlane<T>(_A, NormalNonNormalized);

		public override int Count => 3;
		public override Vector<T> this[int index]
		{
			get
			{
				switch (index.Mod(3))
				{
					case 0: return _A;
					case 1: return _B;
					default: return _C;
				}
			}
			set
			{
				var vertex = Vertex;
				vertex[index.Mod(3)] = value;
				Assign(vertex[0], vertex[1], vertex[2]);
			}
		}
		protected void Assign(in Vector<T> A, in Vector<T> B, in Vector<T> C)
		{
			switch (zaldarel.Extension.MinIndex(A, B, C))
			{
				default: _A = A; _B = B; _C = C; break;
				case 1: _A = B; _B = C; _C = A; break;
				case 2: _A = C; _B = A; _C = B; break;
			}
			HashCode = null;
		}
		public Triangle(in Vector<T> A, in Vector<T> B, in Vector<T> C) => Assign(A, B, C);

		public Vector<T>[] Vertex => new Vector<T>[] { _A, _B, _C };
		public IEnumerable<IPolygon<T>> Hole => new IPolygon<T>[0];
		IEnumerable<Triangle<T>> IPolygon<T>.Triangle => new Triangle<T>[] { this };
	}
}

// Named by `using` lines only.
namespace zaldarel.Geometry.Triangle
{
}
