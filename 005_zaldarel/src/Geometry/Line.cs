/*
 * Represents a two-point segment whose endpoints are kept sorted by CompareTo, so the same pair
 * gives the same state in either order. The triangle and line intersection shortcuts discard their
 * extra out values.
 */
using System;

namespace zaldarel.Geometry
{
	using System.Collections;
	using System.Collections.Generic;
	using static zaldarel.Geometry.Geometry;

	public partial class Line<T> : Geometry<Line<T>, T>, IIntersection where T : IComparable<T>
	{
		protected Vector<T> _A;
		protected Vector<T> _B;
		/// <summary>
		/// Setting A re-sorts the pair, so the new value may end up in B instead.
		/// </summary>
		public Vector<T> A { get => _A; set => Assign(value, _B); }
		public Vector<T> B { get => _B; set => Assign(_A, value); }

		public override int Count => 2;
		public override Vector<T> this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return A;
					case 1: return B;
					// Only 0 and 1 are valid; any other index throws IndexOutOfRangeException.
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (index)
				{
					case 0: A = value; break;
					case 1: B = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}
		protected void Assign(in Vector<T> A, in Vector<T> B)
		{
			if (A.CompareTo(B) < 0)
			{
				_A = A;
				_B = B;
			}
			else
			{
				_A = B;
				_B = A;
			}
			// Every constructor and setter passes through here, so HashCode is null after any
			// change of endpoints.
			HashCode = null;
		}
		public Line(in Vector<T> A = new Vector<T>(), in Vector<T> B = new Vector<T>()) => Assign(A, B);
		public Line(IEnumerable<Vector<T>> enumable)
		{
			var iter = enumable.GetEnumerator();
			// Missing elements become default vectors, and items after the second are ignored.
			var A = iter.MoveNext() ? iter.Current : default;
			var B = iter.MoveNext() ? iter.Current : default;
			Assign(A, B);
		}
		public bool IsIntersect(Triangle<T> a) => this.IsIntersect(a, out T AA, out T BB);
		public Vector<T>? IntersectPoint(Triangle<T> a) => this.IntersectPoint(a, out T AA, out T BB, out T CC);
		public IIntersection Intersect(Line<T> L, bool LineSegment = true) => Intersect(L, out T A, out T B, LineSegment);
	}
}
