using System;

namespace zaldarel.Geometry2D.Float
{
	/// <summary>
	/// Mutable float 2D vector; ordered by x, then y, so lines and polygons can keep their points in
	/// a canonical order.
	/// </summary>
	public struct Vector : IComparable<Vector>
	{
		public float x;
		public float y;
		public Vector(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
		public float Length => MathF.Sqrt(x * x + y * y);
		/// <summary>
		/// Unit vector in the same direction; the zero vector gives NaN components.
		/// </summary>
		public Vector Normalized => this / Length;
		/// <summary>
		/// True when this point, b and c lie on one line (their cross product is exactly 0).
		/// </summary>
		public bool IsCollinear(in Vector b, in Vector c) => (b.x - x) * (c.y - y) - (b.y - y) * (c.x - x) == 0;
		public int CompareTo(in Vector b)
		{
			var t = x.CompareTo(b.x);
			return t != 0 ? t : y.CompareTo(b.y);
		}
		int IComparable<Vector>.CompareTo(Vector b) => CompareTo(in b);
		public static Vector operator +(in Vector a, in Vector b) => new Vector(a.x + b.x, a.y + b.y);
		public static Vector operator -(in Vector a, in Vector b) => new Vector(a.x - b.x, a.y - b.y);
		public static Vector operator -(in Vector a) => new Vector(-a.x, -a.y);
		public static Vector operator *(in Vector a, float b) => new Vector(a.x * b, a.y * b);
		public static Vector operator /(in Vector a, float b) => new Vector(a.x / b, a.y / b);
		public override bool Equals(object o) => o is Vector b && x == b.x && y == b.y;
		public override int GetHashCode() => HashCode.Combine(x, y);
		public static bool operator ==(in Vector a, in Vector b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(in Vector a, in Vector b) => !(a == b);
		public override string ToString() => "[" + x + ", " + y + "]";
	}
}
