/*
 * Stores a four-vertex polygon rotated so that the vertex chosen by Extension.MinIndex comes first
 * while keeping the cyclic order, so the same outline given from any starting vertex gets the same
 * fields. The constructors and every vertex setter go through Assign, which also clears HashCode.
 * Edges and vertex arrays are rebuilt on each access, and the class also reports winding reversal,
 * convexity and area.
 */
using zaldarel.Num;
using System;
using System.Collections.Generic;

namespace zaldarel.Geometry2D.Float
{
	public class Quadrilateral : Geometry<Quadrilateral>, IPolygon
	{
		protected Vector _A;
		protected Vector _B;
		protected Vector _C;
		protected Vector _D;
		/// <summary>
		/// Setting one vertex re-rotates all four, so the value may end up under another name.
		/// </summary>
		public Vector A
		{ get => _A; set => Assign(in value, in _B, in _C, in _D); }
		public Vector B
		{ get => _B; set => Assign(in _A, in value, in _C, in _D); }
		public Vector C
		{ get => _C; set => Assign(in _A, in _B, in value, in _D); }
		public Vector D
		{ get => _D; set => Assign(in _A, in _B, in _C, in value); }
		public Line AB => new Line(_A, _B);
		public Line BC => new Line(_B, _C);
		public Line CD => new Line(_C, _D);
		public Line DA => new Line(_D, _A);
		public Line[] Line => new Line[] { AB, BC, CD, DA };
		public override int Count => 4;
		public Vector[] Vertex => new Vector[] { A, B, C, D };
		public override Vector this[int index]
		{
			get
			{
				switch (index % Count)
				{
					case 0: return A;
					case 1: return B;
					case 2: return C;
					case 3: return D;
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
					case 3: D = value; return;
				}
				A = value;
			}
		}
		protected void Assign(in Vector A, in Vector B, in Vector C, in Vector D)
		{
			switch (Extension.MinIndex(A, B, C, D))
			{
				case 0: _A = A; _B = B; _C = C; _D = D; break;
				case 1: _A = B; _B = C; _C = D; _D = A; break;
				case 2: _A = C; _B = D; _C = A; _D = B; break;
				case 3: _A = D; _B = A; _C = B; _D = C; break;
			}
			HashCode = null;
		}
		public Quadrilateral(in Vector A, in Vector B, in Vector C, in Vector D)
			=> Assign(in A, in B, in C, in D);
		public Quadrilateral(IEnumerable<Vector> enumable)
		{
			var e = enumable.GetEnumerator();
			var A = e.MoveNext() ? e.Current : default;
			var B = e.MoveNext() ? e.Current : default;
			var C = e.MoveNext() ? e.Current : default;
			var D = e.MoveNext() ? e.Current : default;
			Assign(in A, in B, in C, in D);
		}
		public Vector Normal => NormalNonNormalized.Normalized;
		/// <summary>
		/// Reverses the winding by walking A, D, C, B; Assign then re-rotates that order.
		/// </summary>
		public Quadrilateral Reversed => new Quadrilateral(in _A, in _D, in _C, in _B);
		IPolygon IPolygon.Reversed => Reversed;
		public static Quadrilateral operator -(Quadrilateral T) => T.Reversed;
		public bool IsConvex
		{
			get
			{
				// Turn value at b for the path a→b→c; the shape counts as convex when all four
				// turns share a sign, and zero turns are allowed, so collinear vertices don't fail
				// the test.
				Func<Vector, Vector, Vector, float> cross = (a, b, c) => b.x.Minus(a.x).Multiply(c.y.Minus(b.y)).Minus(b.y.Minus(a.y).Multiply(c.x.Minus(b.x)));
				var c1 = cross(A, B, C);
				var c2 = cross(B, C, D);
				var c3 = cross(C, D, A);
				var c4 = cross(D, A, B);
				if ((c1 >= 0 && c2 >= 0 && c3 >= 0 && c4 >= 0) || (c1 <= 0 && c2 <= 0 && c3 <= 0 && c4 <= 0)) return true;
				return false;
			}
		}
		public float Area
		{
			get
			{
				//Shoelace formula
				var result = 0f;
				// The shoelace sum starts with the edge from the last vertex to the first: the
				// unit square (0,0), (1,0), (1,1), (0,1) sums to 2, giving area 1, and the
				// absolute value makes winding irrelevant.
				var prev = Count - 1;
				for (int i = 0; i < Count; i++)
				{
					result += this[prev].x * this[i].y - this[i].x * this[prev].y;
					prev = i;
				}
				return Math.Abs(result * 0.5f);
			}
		}
	}
}
