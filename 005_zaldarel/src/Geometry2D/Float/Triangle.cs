/*
 * Stores a triangle rotated so that the vertex picked by Extension.MinIndex comes first while
 * keeping the cyclic order, so the same triangle written from any starting vertex gets the same
 * fields. Its edges are Line objects, which order their own endpoints. It offers winding reversal,
 * an adjacency check and a shared-edge lookup.
 */
using zaldarel.Num;
using System;
using System.Collections.Generic;

namespace zaldarel.Geometry2D.Float
{
	public class Triangle : Geometry<Triangle>
	{
		protected Vector _A;
		protected Vector _B;
		protected Vector _C;
		public Vector A
		{ get => _A; set => Assign(in value, in _B, in _C); }
		public Vector B
		{ get => _B; set => Assign(in _A, in value, in _C); }
		public Vector C
		{ get => _C; set => Assign(in _A, in _B, in value); }
		public Line AB => new Line(_A, _B);
		public Line BC => new Line(_B, _C);
		public Line CA => new Line(_C, _A);
		public Line[] Line => new Line[] { AB, BC, CA };
		public override int Count => 3;
		public override Vector this[int index]
		{
			get
			{
				switch (index % Count)
				{
					case 0: return A;
					case 1: return B;
					case 2: return C;
				}
				return A;
			}
			set
			{
				switch (index % Count)
				{
					case 0: A = value; return;
					case 1: B = value; return;
					case 2: C = value; return;
				}
				A = value;
			}
		}
		protected void Assign(in Vector A, in Vector B, in Vector C)
		{
			switch (Extension.MinIndex(A, B, C))
			{
				case 0: _A = A; _B = B; _C = C; break;
				case 1: _A = B; _B = C; _C = A; break;
				case 2: _A = C; _B = A; _C = B; break;
			}
			HashCode = null;
		}
		public Triangle(in Vector A = default, in Vector B = default, in Vector C = default)
			=> Assign(in A, in B, in C);
		public Triangle(IEnumerable<Vector> enumable)
		{
			var e = enumable.GetEnumerator();
			var A = e.MoveNext() ? e.Current : default;
			var B = e.MoveNext() ? e.Current : default;
			var C = e.MoveNext() ? e.Current : default;
			Assign(in A, in B, in C);
		}
		public Vector Normal => NormalNonNormalized.Normalized;
		public Triangle Reversed => new Triangle(in _A, in _C, in _B);
		public bool IsCollinear => _A.IsCollinear(in _B, in _C);
		/// <summary>
		/// True when T runs along one of this triangle's edges in the opposite direction, as
		/// neighbours sharing an edge with the same winding do; for example, T.A = A and T.B = C
		/// reverses edge C→A.
		/// </summary>
		public bool IsConnected(Triangle T) => T.A.Equals(A) && T.B.Equals(C) ||
			   T.A.Equals(B) && T.B.Equals(A) ||
			   T.A.Equals(C) && T.B.Equals(B) ||
			   T.B.Equals(A) && T.C.Equals(C) ||
			   T.B.Equals(B) && T.C.Equals(A) ||
			   T.B.Equals(C) && T.C.Equals(B) ||
			   T.C.Equals(A) && T.A.Equals(C) ||
			   T.C.Equals(B) && T.A.Equals(A) ||
			   T.C.Equals(C) && T.A.Equals(B) ? true : false;
		public Line Intersect(Triangle B)
		{
			var A = this;
			// Returns the first edge of this triangle that compares == to one of B's, or null if
			// there is none; since each Line sorts its endpoints, an edge walked P→Q here and Q→P
			// in B has the same stored endpoints.
			foreach (Line a in A.Line) foreach (Line b in B.Line) if (a == b) return a;
			return null;
		}
		public static Triangle operator -(Triangle T) => T.Reversed;
	}
}
