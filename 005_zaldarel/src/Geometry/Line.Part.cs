using System;
using zaldarel.Num;

namespace zaldarel.Geometry
{
	public partial class Line<T>
	{
		static int Sign(T a) => Math.Sign(a.CompareTo(Num<T>.Zero));
		static bool In01(T a) => Sign(a) >= 0 && a.CompareTo(Num<T>.One) <= 0;
		/// <summary>
		/// Where the segment crosses the triangle (Möller-Trumbore): t is the place along A to B, u and
		/// v the weights of the triangle's B and C. Null when it misses, or runs in the triangle's plane.
		/// </summary>
		public Vector<T>? IntersectPoint(Triangle<T> a, out T t, out T u, out T v)
		{
			var d = B - A;
			var e1 = a.B - a.A;
			var e2 = a.C - a.A;
			var h = d.Cross(e2);
			var det = e1.Dot(h);
			t = u = v = Num<T>.Zero;
			if (Sign(det) == 0) return null;
			var s = A - a.A;
			var q = s.Cross(e1);
			u = s.Dot(h).Divide(det);
			v = d.Dot(q).Divide(det);
			t = e2.Dot(q).Divide(det);
			if (!In01(u) || !In01(v) || !In01(u.Plus(v)) || !In01(t)) return null;
			return A + d * t;
		}
		public bool IsIntersect(Triangle<T> a, out T u, out T v) => IntersectPoint(a, out T t, out u, out v).HasValue;
		/// <summary>
		/// Where this line meets L: a point, with a and b its places along this line and along L (0 at
		/// A, 1 at B); or, when both lie on one line, the part they share (the whole line when not
		/// LineSegment); or null. LineSegment keeps to the two segments.
		/// </summary>
		public IIntersection Intersect(Line<T> L, out T a, out T b, bool LineSegment)
		{
			var d1 = B - A;
			var d2 = L.B - L.A;
			var r = L.A - A;
			var n = d1.Cross(d2);
			var nn = n.Dot(n);
			a = b = Num<T>.Zero;
			if (Sign(nn) == 0)
			{
				if (r.Cross(d1) != Vector<T>.Zero) return null;
				if (!LineSegment) return this;
				// The places of L's ends along this segment, clamped to it.
				var dd = d1.Dot(d1);
				var (p, q) = (r.Dot(d1).Divide(dd), (L.B - A).Dot(d1).Divide(dd));
				if (p.CompareTo(q) > 0) (p, q) = (q, p);
				if (Sign(p) < 0) p = Num<T>.Zero;
				if (q.CompareTo(Num<T>.One) > 0) q = Num<T>.One;
				var order = p.CompareTo(q);
				if (order > 0) return null;
				if (order == 0) return A + d1 * p;
				return new Line<T>(A + d1 * p, A + d1 * q);
			}
			// Lines that do not share a plane pass each other.
			if (Sign(r.Dot(n)) != 0) return null;
			a = r.Cross(d2).Dot(n).Divide(nn);
			b = r.Cross(d1).Dot(n).Divide(nn);
			if (LineSegment && (!In01(a) || !In01(b))) return null;
			return A + d1 * a;
		}
	}
}
