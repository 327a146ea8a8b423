/*
 * Models a tetrahedron as four points stored in an order that starts at the smallest point while
 * keeping orientation. It exposes the four faces, a signed volume and an IMesh view. Every setter
 * and constructor goes through Assign, which re-orders the points, so a point read back may differ
 * from the one that was set. Volume takes its sign from the shared handedness setting.
 */
using System;

namespace zaldarel.Geometry
{
	using System.Collections;
	using System.Collections.Generic;
	using static zaldarel.Geometry.Geometry;

	public class Tetrahedron<T> : Geometry<Tetrahedron<T>, T>, IMesh<T> where T : IComparable<T>
	{
        public static Mesh<T> operator +(Tetrahedron<T> A, IMesh<T> B) => A.Union(B);
        public static Mesh<T> operator -(Tetrahedron<T> A, IMesh<T> B) => A.Except(B);

		protected Vector<T> _A;
		protected Vector<T> _B;
		protected Vector<T> _C;
		protected Vector<T> _D;

		public Vector<T> A { get => _A; set => Assign(value, _B, _C, _D); }
		public Vector<T> B { get => _B; set => Assign(_A, value, _C, _D); }
		public Vector<T> C { get => _C; set => Assign(_A, _B, value, _D); }
		public Vector<T> D { get => _D; set => Assign(_A, _B, _C, value); }
		public Triangle<T> ABC => new Triangle<T>(_A, _B, _C);
		public Triangle<T> ACD => new Triangle<T>(_A, _C, _D);
		public Triangle<T> ADB => new Triangle<T>(_A, _D, _B);
		public Triangle<T> DCB => new Triangle<T>(_D, _C, _B);

		public override int Count => 4;
		public override Vector<T> this[int index]
		{
			get
			{
				// Indices wrap modulo 4, so 5 reads B. A negative remainder such as -1 falls to
				// default and reads A.
				switch (index % Count)
				{
					default: return A;
					case 0: return A;
					case 1: return B;
					case 2: return C;
					case 3: return D;
				}
			}
			set
			{
				switch (index % Count)
				{
					default: A = value; return;
					case 0: A = value; return;
					case 1: B = value; return;
					case 2: C = value; return;
					case 3: D = value; return;
				}
			}
		}
		protected void Assign(in Vector<T> A, in Vector<T> B, in Vector<T> C, in Vector<T> D)
		{
			// Each case is either a cyclic shift of the first three points or a swap of two pairs.
			// Both are even permutations, so Determinant keeps its sign whichever point is
			// smallest.
			switch (new Vector<T>[]{ A, B, C, D }.MinIndex())
			{
				default: _A = A; _B = B; _C = C; _D = D; break;
				case 1: _A = B; _B = C; _C = A; _D = D; break;
				case 2: _A = C; _B = A; _C = B; _D = D; break;
				case 3: _A = D; _B = C; _C = B; _D = A; break;
			}
			HashCode = null;
		}
		public Tetrahedron(in Vector<T> A = new Vector<T>(), in Vector<T> B = new Vector<T>(), in Vector<T> C = new Vector<T>(), in Vector<T> D = new Vector<T>()) => Assign(A, B, C, D);
		public Tetrahedron(IEnumerable<Vector<T>> enumable)
		{
			var iter = enumable.GetEnumerator();
			var A = iter.MoveNext() ? iter.Current : default;
			var B = iter.MoveNext() ? iter.Current : default;
			var C = iter.MoveNext() ? iter.Current : default;
			var D = iter.MoveNext() ? iter.Current : default;
			Assign(A, B, C, D);
		}
		/// <summary>
		/// With A at the origin and B, C and D on unit x, y and z, Determinant is -1. That gives
		/// -1/6 under LeftHand and 1/6 under RightHand.
		/// </summary>
		public T Volume => CoordinateSystem == CoordinateSystemType.LeftHand ? Determinant.Divide(6.To<int, T>()) : Determinant.Divide((-6).To<int, T>());
		public T Determinant => _A.Determinant(_B, _C, _D);

		Vector<T>[] IMesh<T>.Vertex => new Vector<T>[] { A, B, C, D };
		(int, int, int)[] IMesh<T>.TriangleVertex => new (int, int, int)[]
		{
			(0,1,2),
			(0,2,3),
			(0,3,1),
			(3,2,1)
		};
		/// <summary>
		/// The faces come in the same order and corner order as the IMesh TriangleVertex indices.
		/// </summary>
		public Triangle<T>[] Triangle => new Triangle<T>[] { ABC, ACD, ADB, DCB };
		IMesh<T> IMesh<T>.Reversed => Reversed;
		/// <summary>
		/// Swapping B and C is an odd permutation, so the copy has the opposite Determinant sign
		/// and face winding.
		/// </summary>
		public Tetrahedron<T> Reversed => new Tetrahedron<T>(A, C, B, D);
		bool IMesh<T>.IsComplete => true;
	}
}
