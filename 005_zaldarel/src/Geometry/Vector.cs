using zaldarel.Num;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace zaldarel.Geometry
{
	/// <summary>
	/// The <c>Vector</c> encodes either the orientation of a plane,
	/// or a direction vector in 3-space.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public readonly partial struct Vector<T> : IIndexedEnumerable<T>, IComparable<Vector<T>>, IIntersection where T : IComparable<T>
	{
		/// <summary>
		/// Represents the distance in the direction of the x-axis.
		/// </summary>
		public readonly T x;
		/// <summary>
		/// Represents the distance in the direction of the y-axis.
		/// </summary>
		public readonly T y;
		/// <summary>
		/// Represents the distance in the direction of the z-axis.
		/// </summary>
		public readonly T z;
		/// <summary>
		/// Initializes a new instance of the <c>Vector</c> class
		/// using the specified components.
		/// </summary>
		/// <param name="x">
		///   The component to set in the <c>x</c> direction.
		/// </param>
		/// <param name="y">
		///   The component to set in the <c>y</c> direction.
		/// </param>
		/// <param name="z">
		///   The component to set in the <c>z</c> direction.
		/// </param>
		public Vector(T x = default, T y = default, T z = default)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		/// <summary>
		/// Initializes a new instance of the <c>Vector</c> class
		/// from the first three items of the specified sequence.
		/// </summary>
		/// <param name="enumable">
		///   The sequence whose items become the components; missing items are <c>default</c>.
		/// </param>
		public Vector(IEnumerable<T> enumable)
		{
			// Only the first three items are read, and a shorter sequence leaves the remaining
			// components at default.
			var e = enumable.GetEnumerator();
			x = e.MoveNext() ? e.Current : default;
			y = e.MoveNext() ? e.Current : default;
			z = e.MoveNext() ? e.Current : default;
		}
		public override int GetHashCode()
		{
			// The mix is order-sensitive, so permuted components usually hash differently.
			int hash = 527;
			T t;
			t = x;
			hash = (hash + t.GetHashCode()) * 31;
			t = y;
			hash = (hash + t.GetHashCode()) * 31;
			t = z;
			hash = hash + t.GetHashCode();
			return hash;
		}
		#region Algebra
		public T LengthSquared => x.Multiply(x).Plus(y.Multiply(y)).Plus(z.Multiply(z));
		/// <summary>
		/// (1, -2, 3) gives 6.
		/// </summary>
		public T LengthManhattan => x.Abs().Plus(y.Abs()).Plus(z.Abs());
		public T Dot(in Vector<T> b) => x.Multiply(b.x).Plus(y.Multiply(b.y)).Plus(z.Multiply(b.z));
		public Vector<T> Cross(in Vector<T> b) => new Vector<T>(this[1].Multiply(b[2]).Minus(this[2].Multiply(b[1])), this[2].Multiply(b[0]).Minus(this[0].Multiply(b[2])), this[0].Multiply(b[1]).Minus(this[1].Multiply(b[0])));
		private delegate Vector<T> DNormalNonNormalized(in Vector<T> DirA, in Vector<T> DirB);
		/// <summary>
		/// Each closed Vector&lt;T&gt; holds its own delegate, set once per T from the current
		/// coordinate system; each T also registers its own listener.
		/// </summary>
		private static DNormalNonNormalized _DNormalNonNormalized = InitNormalNonNormalized(Geometry.CoordinateSystem);
		private static Vector<T> NormalNonNormalizedLeftHand(in Vector<T> DirA, in Vector<T> DirB) => DirA.Cross(in DirB);
		/// <summary>
		/// Swapping the operands negates the cross product. With Right and Up, left-hand gives (0,
		/// 0, 1) and right-hand gives (0, 0, -1).
		/// </summary>
		private static Vector<T> NormalNonNormalizedRightHand(in Vector<T> DirA, in Vector<T> DirB) => DirB.Cross(in DirA);
		private static DNormalNonNormalized InitNormalNonNormalized(Geometry.CoordinateSystemType coordinateSystemType)
		{
			// A listener callback reassigns the shared delegate, so changing the coordinate system
			// changes NormalNonNormalized for every Vector<T> of that T at once.
			var init = new Func<Geometry.CoordinateSystemType, DNormalNonNormalized>((t) => (int)t == (int)Geometry.CoordinateSystemType.LeftHand ? new DNormalNonNormalized(NormalNonNormalizedLeftHand) : new DNormalNonNormalized(NormalNonNormalizedRightHand));
			Geometry.AddCoordinateSystemListener((t) => _DNormalNonNormalized = init(t));
			return init(coordinateSystemType);
		}
		public Vector<T> NormalNonNormalized(in Vector<T> DirectionB) => _DNormalNonNormalized(this, DirectionB);
		#endregion
		#region Properties
		public override string ToString()
		{
			// The flag is static per T. After one JSON failure, every later call for that T uses
			// the bracket form.
			if (!ToStringException) try
				{
					return this.ToJson(null, true);
				}
				catch (Exception)
				{
					ToStringException = true;
				}
			return "[" + x + ", " + y + ", " + z + "]";
		}
		public Vector<ToT> To<ToT>() where ToT : IComparable<ToT> => new Vector<ToT>(x.To<T, ToT>(), y.To<T, ToT>(), z.To<T, ToT>());
		public static Vector<T> Zero { get; } = new Vector<T>(Num<T>.Zero, Num<T>.Zero, Num<T>.Zero);
		public static Vector<T> One { get; } = new Vector<T>(Num<T>.One, Num<T>.One, Num<T>.One);
		public static Vector<T> Left { get; } = new Vector<T>(Num<T>.One.Negative(), Num<T>.Zero, Num<T>.Zero);
		public static Vector<T> Right { get; } = new Vector<T>(Num<T>.One, Num<T>.Zero, Num<T>.Zero);
		public static Vector<T> Down { get; } = new Vector<T>(Num<T>.Zero, Num<T>.One.Negative(), Num<T>.Zero);
		public static Vector<T> Up { get; } = new Vector<T>(Num<T>.Zero, Num<T>.One, Num<T>.Zero);
		public static Vector<T> Back { get; } = new Vector<T>(Num<T>.Zero, Num<T>.Zero, Num<T>.One.Negative());
		public static Vector<T> Forward { get; } = new Vector<T>(Num<T>.Zero, Num<T>.Zero, Num<T>.One);
		private static bool ToStringException = false;
		#endregion
		#region Enumerator
		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>
		/// A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator<T> GetEnumerator() => new IndexedEnumerator<Vector<T>, T>(this);
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => new IndexedEnumerator<Vector<T>, T>(this);
        /// <summary>
        /// Gets the count of <c>Vector</c>'s components.
        /// </summary>
        /// <value>
        /// The value is always <c>3</c>, corresponding to each
        /// component, <c>x</c>, <c>y</c>, and <c>z</c>.
        /// </value>
        public int Count => 3;
		/// <summary>
		/// Gets the component at a given index.
		/// </summary>
		/// <value>
		/// The component at the index, where <c>index == 0</c> maps to <c>x</c>,
		/// <c>index == 1</c> maps to <c>y</c>, and <c>index == 2</c> maps to <c>z</c>.
		/// </value>
		/// <exception cref="IndexOutOfRangeException">
		///   Thrown when <paramref name="index"/> is not in the range <c>[0, 2]</c>.
		/// </exception>
		public T this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException();
				}
			}
		}
		#endregion
		#region Operators

		public static Vector<T> operator +(in Vector<T> a, in Vector<T> b) => new Vector<T>(a.x.Plus(b.x), a.y.Plus(b.y), a.z.Plus(b.z));
		public static Vector<T> operator -(in Vector<T> a, in Vector<T> b) => new Vector<T>(a.x.Minus(b.x), a.y.Minus(b.y), a.z.Minus(b.z));
		/// <summary>
		/// Multiplication is component-wise, not a dot product. (1, 2, 3) * (4, 5, 6) is (4, 10,
		/// 18).
		/// </summary>
		public static Vector<T> operator *(in Vector<T> a, in Vector<T> b) => new Vector<T>(a.x.Multiply(b.x), a.y.Multiply(b.y), a.z.Multiply(b.z));
		public static Vector<T> operator /(in Vector<T> a, in Vector<T> b) => new Vector<T>(a.x.Divide(b.x), a.y.Divide(b.y), a.z.Divide(b.z));
		public static Vector<T> operator %(in Vector<T> a, in Vector<T> b) => new Vector<T>(a.x.Mod(b.x), a.y.Mod(b.y), a.z.Mod(b.z));

		public static Vector<T> operator +(in Vector<T> a, T b) => new Vector<T>(a.x.Plus(b), a.y.Plus(b), a.z.Plus(b));
		public static Vector<T> operator -(in Vector<T> a, T b) => new Vector<T>(a.x.Minus(b), a.y.Minus(b), a.z.Minus(b));
		public static Vector<T> operator *(in Vector<T> a, T b) => new Vector<T>(a.x.Multiply(b), a.y.Multiply(b), a.z.Multiply(b));
		public static Vector<T> operator *(in Vector<T> a, double b) => new Vector<T>(a.x.Multiply(b), a.y.Multiply(b), a.z.Multiply(b));
		public static Vector<T> operator /(in Vector<T> a, T b) => new Vector<T>(a.x.Divide(b), a.y.Divide(b), a.z.Divide(b));
		public static Vector<T> operator %(in Vector<T> a, T b) => new Vector<T>(a.x.Mod(b), a.y.Mod(b), a.z.Mod(b));
		public static Vector<T> operator -(in Vector<T> a) => new Vector<T>(a.x.Negative(), a.y.Negative(), a.z.Negative());
		public Vector<T> Abs => new Vector<T>(x.Abs(), y.Abs(), z.Abs());
		public Vector<T> Sqrt => new Vector<T>(x.Sqrt(), y.Sqrt(), z.Sqrt());
		/// <summary>
		/// Lexicographic order: x first, then y, then z. (1, 5, 0) sorts before (2, 0, 0).
		/// </summary>
		public int CompareTo(in Vector<T> b)
		{
			int t;
			foreach (var i in global::zaldarel.Extension.Range(Count))
				if ((t = this[i].CompareTo(b[i])) != 0)
					return t;
			return 0;
		}
		int IComparable<Vector<T>>.CompareTo(Vector<T> b) => CompareTo(in b);
		public static bool operator >(in Vector<T> a, in Vector<T> b) => a.CompareTo(in b) > 0;
		public static bool operator <(in Vector<T> a, in Vector<T> b) => a.CompareTo(in b) < 0;
		public static bool operator >=(in Vector<T> a, in Vector<T> b) => !(a.CompareTo(in b) < 0);
		public static bool operator <=(in Vector<T> a, in Vector<T> b) => !(a.CompareTo(in b) > 0);
		public override bool Equals(object o)
		{
			// A boxed value of any other type, including another Vector instantiation, is never
			// equal.
			if (o == null || this.GetType() != o.GetType())
				return false;
			var vec = (Vector<T>)o;
			foreach (var i in global::zaldarel.Extension.Range(Count))
				if (this[i].Equals((vec[i])) == false)
					return false;
			return true;
		}
		public static bool operator ==(in Vector<T> a, in Vector<T> b) => a.Equals(b);
		public static bool operator !=(in Vector<T> a, in Vector<T> b) => !a.Equals(b);
		#endregion
		#region Conversions

		/// <summary>
		/// Performs an implicit conversion from a <c>(T, T, T)</c>
		/// to a <c>Vector</c>.
		/// </summary>
		/// <param name="a">
		///   The instance of <c>(T, T, T)</c> to convert to <c>Vector</c>.
		/// </param>
		/// <returns>
		/// The result of the conversion.
		/// </returns>
		public static implicit operator Vector<T>(in (T, T, T) a) => new Vector<T>(a.Item1, a.Item2, a.Item3);
		/// <summary>
		/// The z component is dropped.
		/// </summary>
		public static implicit operator Geometry2D.Vector<T>(in Vector<T> a) => new Geometry2D.Vector<T>(a.x, a.y);
		public static implicit operator Vector<T>(T[] a) => new Vector<T>(a);
		public static implicit operator Vector<T>(List<T> a) => new Vector<T>(a);
		#endregion
		/// <summary>
		///  0 On Triangle, 1 In Triangle , -1 Not In Triangle
		/// </summary>
		public int IsInTriangle(in Vector<T> A, in Vector<T> B, in Vector<T> C, in Vector<T> normal)
		{
			var OnTriangle = false;
			int temp;
			// Returns -1 on the first edge whose sign against the normal is negative. A zero only
			// marks the point as on an edge, and checking continues so the other edges can still
			// reject it. The result depends on the coordinate system setting and on which way the
			// normal points.
			if ((temp = A.NormalNonNormalized(this, C).Dot(normal).CompareTo(Num<T>.Zero)) < 0)
				return -1;
			else if (temp == 0) OnTriangle = true;
			if ((temp = B.NormalNonNormalized(this, A).Dot(normal).CompareTo(Num<T>.Zero)) < 0)
				return -1;
			else if (temp == 0) OnTriangle = true;
			if ((temp = C.NormalNonNormalized(this, B).Dot(normal).CompareTo(Num<T>.Zero)) < 0)
				return -1;
			else if (temp == 0) OnTriangle = true;
			return OnTriangle ? 0 : 1;
		}
		public int IsIn(Triangle<T> a) => IsInTriangle(a.A, a.B, a.C, a.NormalNonNormalized);
		/// <summary>
		/// The sign tells which side of the plane the point lies on, and 0 means on the plane.
		/// Passing OriginDotDirection lets a caller reuse the product across many points.
		/// </summary>
		public int IsOn(RayPlane<T> RP, T OriginDotDirection) => Dot(RP.Direction).CompareTo(OriginDotDirection);
		public int IsOn(RayPlane<T> RP) => Dot(RP.Direction).CompareTo(RP.Origin.Dot(RP.Direction));
		public T Length => LengthSquared.Sqrt();
		public T Radian(in Vector<T> b)
		{
			// Acos gives NaN when its argument is NaN or outside [-1, 1], and that case is
			// returned as zero.
			var a = Math.Acos(Dot(b).Divide(Length).Divide(b.Length).To<T, double>());
			if (Double.IsNaN(a)) return Num<T>.Zero;
			return a.To<double, T>();
		}
		/// <summary>
		/// 180 / π is about 57.2958, so a radian of π/2 becomes 90.
		/// </summary>
		public T Angle(in Vector<T> b) => Radian(b).Multiply(((double)(180 / Math.PI)).To<double, T>());
		/// <summary>
		/// The order 0 to 5 matches the implicit conversion: Left, Right, Down, Up, Back, Forward.
		/// Negative directions return the negated component, so value 2 on (1, -3, 2) gives 3.
		/// </summary>
		public T this[Direction90 dir] => dir.Value switch { 0 => Num<T>.Negative(x), 1 => x, 2 => Num<T>.Negative(y), 3 => y, 4 => Num<T>.Negative(z), 5 => z, _ => throw new ArgumentOutOfRangeException(nameof(dir)) };
		public static implicit operator Vector<T>(in Direction90 a)
		{
			switch (a.Value)
			{
				case 0: return Left;
				case 1: return Right;
				case 2: return Down;
				case 3: return Up;
				case 4: return Back;
				case 5: return Forward;
				default: throw new ArgumentOutOfRangeException();
			}
		}
		public static explicit operator Direction90(in Vector<T> v)
		{
			// The component with the largest absolute value picks the axis and its sign picks the
			// direction. (1, -3, 2) gives Down, and a zero vector throws.
			var valueArray = new T[] { Num<T>.Abs(v.x), Num<T>.Abs(v.y), Num<T>.Abs(v.z) };
			var maxIndex = zaldarel.Extension.MaxIndex(valueArray);
			var result = v[maxIndex].CompareTo(Num<T>.Zero);
			if (result == 0) throw new ArgumentOutOfRangeException("Zero Vector No Direction");
			switch (maxIndex)
			{
				case 1: return result > 0 ? Direction90.Up : Direction90.Down;
				case 2: return result > 0 ? Direction90.Forward : Direction90.Back;
				// Index 0 lands here as the default case.
				default: return result > 0 ? Direction90.Right : Direction90.Left;
			}
		}
		/// <summary>
		/// Steps lhs toward rhs by at most clampedDelta and lands on rhs when it is closer. lhs 2,
		/// rhs 10, clamp 3 gives 5, and lhs 10, rhs 2 gives 7.
		/// </summary>
		internal static T0 nx<T0>(T0 lhs, T0 rhs, T0 clampedDelta) where T0 : IComparable<T0>
		{
			var deltaValue = rhs.Minus(lhs);
			if (deltaValue.CompareTo(Num<T0>.Zero) > 0) return lhs.Plus(zaldarel.Extension.Min(deltaValue, clampedDelta));
			else return lhs.Minus(zaldarel.Extension.Min(deltaValue.Negative(), clampedDelta));
		}
	}
}
