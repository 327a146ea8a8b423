/*
 * Represents a segment whose two endpoints are stored in CompareTo order, so the same endpoints
 * given either way produce the same fields. It intersects lines or segments and converts
 * coordinates along the line.
 */
using System;
using System.Collections.Generic;

namespace zaldarel.Geometry2D.Float
{
	public class Line : Geometry<Line>
	{
		protected Vector _A;
		protected Vector _B;
		/// <summary>
		/// Setting A or B re-sorts the pair, so after setting A the new value may be read back as
		/// B.
		/// </summary>
		public Vector A { get => _A; set => Assign(in value, in _B); }
		public Vector B { get => _B; set => Assign(in _A, in value); }
		public override int Count => 2;
		public override Vector this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return A;
					case 1: return B;
				}
				throw new IndexOutOfRangeException();
			}
			set
			{
				switch (index)
				{
					case 0: A = value; return;
					case 1: B = value; return;
				}
				throw new IndexOutOfRangeException();
			}
		}
		protected void Assign(in Vector A, in Vector B)
		{
			if (A.CompareTo(in B) < 0)
			{
				_A = A;
				_B = B;
			}
			else
			{
				_A = B;
				_B = A;
			}
			HashCode = null;
		}
		public Line(Vector A = default, Vector B = default)
			=> Assign(in A, in B);
		public Line(IEnumerable<Vector> enumable)
		{
			var e = enumable.GetEnumerator();
			var A = e.MoveNext() ? e.Current : default;
			var B = e.MoveNext() ? e.Current : default;
			Assign(in A, in B);
		}
		public Vector? Intersect(Line L, out float tA, out float tB, bool LineSegment = true)
		{
			tA = tB = 0;
			// Cross product of the two directions; zero means parallel or collinear, which returns
			// null with tA and tB left at 0.
			var delt = (L.B.y - L.A.y) * (B.x - A.x) - (L.B.x - L.A.x) * (B.y - A.y);
			//平行
			if (delt == 0) return null;
			var tA_Numerator = (L.B.x - L.A.x) * (A.y - L.A.y) - (L.B.y - L.A.y) * (A.x - L.A.x);
			var tB_Numerator = (B.x - A.x) * (A.y - L.A.y) - (B.y - A.y) * (A.x - L.A.x);
			// tA is the fraction along this line from its stored A and tB the fraction along L:
			// (0,0)–(2,0) against (1,−1)–(1,1) gives delt ±4, tA = tB = 0.5 and the point (1, 0).
			tA = tA_Numerator / delt;
			tB = tB_Numerator / delt;
			if (LineSegment && (tA < 0 || tA > 1 || tB < 0 || tB > 1)) return null;
			return new Vector(tA * (B.x - A.x) + A.x, tA * (B.y - A.y) + A.y);
		}
		public Vector? Intersect(Line L, bool LineSegment = true) => Intersect(L, out _, out _, LineSegment);
		public override string ToString() => this.ToJson(PrintFieldViaProperty: true);
		public float XToYRate => (B.y - A.y) / (B.x - A.x);
		/// <summary>
		/// Plain linear interpolation through A and B; the overloads that take XToYRate reuse a
		/// precomputed slope.
		/// </summary>
		public float XToY(float x) => (x - A.x) / (B.x - A.x) * (B.y - A.y) + A.y;
		public float YToX(float y) => (y - A.y) / (B.y - A.y) * (B.x - A.x) + A.x;
		public float XToY(float x, float XToYRate) => (x - A.x) * XToYRate + A.y;
		public float YToX(float y, float XToYRate) => (y - A.y) / XToYRate + A.x;
	}
}
