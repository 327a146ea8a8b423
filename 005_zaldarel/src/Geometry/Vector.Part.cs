using System;

namespace zaldarel.Geometry
{
	public readonly partial struct Vector<T>
	{
		public Vector<T> Normalized => this / Length;
		/// <summary>
		/// The smallest component.
		/// </summary>
		public T Min() => x.CompareTo(y) <= 0 ? (x.CompareTo(z) <= 0 ? x : z) : (y.CompareTo(z) <= 0 ? y : z);
		/// <summary>
		/// Normal of the triangle this, b, c in that winding.
		/// </summary>
		public Vector<T> NormalNonNormalized(in Vector<T> b, in Vector<T> c) => (b - this).NormalNonNormalized(c - this);
		public Vector<T> Move(in Vector<T> v) => this + v;
	}
}
