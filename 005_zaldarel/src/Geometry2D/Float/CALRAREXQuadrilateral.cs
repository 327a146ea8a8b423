/*
 * Holds four vertices in the order given, wraps indexes modulo four, and gives the bounding box
 * and the inverse of a bilinear mapping over them. The inverse treats A–B and C–D as opposite
 * edges, so vertex order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.Geometry2D.Float
{
	public class CALRAREXQuadrilateral : Geometry<CALRAREXQuadrilateral>
	{
		public Vector A;
		public Vector B;
		public Vector C;
		public Vector D;
		public override int Count => 4;
		public CALRAREXQuadrilateral(Vector a, Vector b, Vector c, Vector d)
		{
			A = a;
			B = b;
			C = c;
			D = d;
		}
		public CALRAREXQuadrilateral(IEnumerable<Vector> enumable)
		{
			var e = enumable.GetEnumerator();
			A = e.MoveNext() ? e.Current : default;
			B = e.MoveNext() ? e.Current : default;
			C = e.MoveNext() ? e.Current : default;
			D = e.MoveNext() ? e.Current : default;
		}
		public override Vector this[int index]
		{
			get
			{
				// A negative index gives a negative remainder, matches no case and falls back to
				// A; the setter does the same.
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
		public override string ToString() => $"[{A}, {B}, {C}, {D}]";
		/// <summary>
		/// Returns the minimum and maximum corners of the axis-aligned box around all four
		/// vertices.
		/// </summary>
		public (Vector a, Vector b) AABBRect()
		{
			var (ax, bx) = (this[0].x, this[0].x);
			var (ay, by) = (this[0].y, this[0].y);
			for (int i = 1; i < Count; i++)
			{
				ax = Math.Min(ax, this[i].x);
				bx = Math.Max(bx, this[i].x);
				ay = Math.Min(ay, this[i].y);
				by = Math.Max(by, this[i].y);
			}
			return (new Vector(ax, ay), new Vector(bx, by));
		}
		/// <summary>
		/// Find the factors of a bilinear interpolation made from a unit square, p0, p1, p2 and p3.
		/// </summary>
		public Vector InterpolationFactors(Vector p)
		{
			float x, y;
			// Solving p = C + (A − C)·y + x·((D − C) + (C − D + B − A)·y) for y gives k2·y² + k1·y
			// + k0 = 0, where y is 0 on edge C–D and 1 on edge A–B.
			var k2 = (C.x - D.x + B.x - A.x) * (A.y - C.y) - (C.y - D.y + B.y - A.y) * (A.x - C.x);
			var k1 = (D.x - C.x) * (A.y - C.y) - (D.y - C.y) * (A.x - C.x) + (p.x - C.x) * (C.y - D.y + B.y - A.y) - (p.y - C.y) * (C.x - D.x + B.x - A.x);
			var k0 = (p.x - C.x) * (D.y - C.y) - (p.y - C.y) * (D.x - C.x);
			// A zero k2, as with Identity, leaves a linear equation.
			if (Math.Abs(k2) < float.Epsilon)
			{
				y = -k0 / k1;
			}
			else
			{
				var delta = k1 * k1 - 4f * k2 * k0;
				if (delta < 0) return default;
				var sqrtDelta = (float)Math.Sqrt(delta);
				// Uses the form q = −(k1 ± √delta)/2 with the sign of k1, whose two roots are q/k2
				// and k0/q; the preferred root is swapped for the other one when it falls outside
				// [0, 1].
				var q = -0.5f * (k1 + (k1 < 0 ? -sqrtDelta : sqrtDelta));
				var rootQ = q / k2;
				var rootK0 = q != 0 ? k0 / q : 0f;
				y = k1 < 0 ? rootQ : rootK0;
				if (y < 0 || y > 1) y = k1 < 0 ? rootK0 : rootQ;
			}
			var denX = D.x - C.x + (C.x - D.x + B.x - A.x) * y;
			var denY = D.y - C.y + (C.y - D.y + B.y - A.y) * y;
			// Divides by the larger of the two edge components to avoid a near-zero denominator;
			// flipping y afterwards makes it 0 on edge A–B.
			x = Math.Abs(denX) >= Math.Abs(denY)
				? (p.x - C.x - (A.x - C.x) * y) / denX
				: (p.y - C.y - (A.y - C.y) * y) / denY;
			return new Vector(x, 1f - y);
		}
		/// <summary>
		/// With Identity, InterpolationFactors returns p itself: for p = (0.5, 0.25), k2 = 0, k1 =
		/// −1, k0 = 0.75, so y = 0.75, x = 0.5 and the result is (0.5, 0.25).
		/// </summary>
		public static CALRAREXQuadrilateral Identity { get; } = new CALRAREXQuadrilateral(new Vector(0, 0), new Vector(1, 0), new Vector(0, 1), new Vector(1, 1));
	}
}
