using System.Collections.Generic;

namespace zaldarel.Geometry2D
{
	/// <summary>
	/// Mutable 2D vector of any T: Matrix.Range and the enumerators step one instance by writing x
	/// and y. Arithmetic on T goes through the run-time dispatched Extension.Plus/Multiply.
	/// </summary>
	public struct Vector<T> : System.IEquatable<Vector<T>>
	{
		public T x;
		public T y;
		public Vector(T x, T y)
		{
			this.x = x;
			this.y = y;
		}
		public static implicit operator Vector<T>(in (T, T) a) => new Vector<T>(a.Item1, a.Item2);
		public static Vector<T> operator +(in Vector<T> a, in Vector<T> b) => new Vector<T>(a.x.Plus(b.x), a.y.Plus(b.y));
		/// <summary>
		/// Scales both components; MatrixInf turns a chunk key into its first cell with it.
		/// </summary>
		public static Vector<T> operator *(in Vector<T> a, int b) => new Vector<T>(a.x.Multiply((double)b), a.y.Multiply((double)b));
		public bool Equals(Vector<T> b) => EqualityComparer<T>.Default.Equals(x, b.x) && EqualityComparer<T>.Default.Equals(y, b.y);
		public override bool Equals(object o) => o is Vector<T> b && Equals(b);
		public override int GetHashCode() => System.HashCode.Combine(x, y);
		public static bool operator ==(in Vector<T> a, in Vector<T> b) => a.Equals(b);
		public static bool operator !=(in Vector<T> a, in Vector<T> b) => !a.Equals(b);
	}
}
