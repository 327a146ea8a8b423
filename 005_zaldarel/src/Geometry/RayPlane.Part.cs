using System;
using zaldarel.Num;

namespace zaldarel.Geometry
{
	/// <summary>
	/// The plane through Origin with Direction as its normal; the side Direction points to is positive.
	/// </summary>
	public partial class RayPlane<T>
	{
		public RayPlane(in Vector<T> Origin, in Vector<T> Direction) : base(Origin, Direction) { }
		/// <summary>
		/// Where the segment from A to B meets the plane; null when it runs parallel to the plane or
		/// ends short of it.
		/// </summary>
		public Vector<T>? IntersectPoint(in Vector<T> A, in Vector<T> B)
		{
			var AB = B - A;
			var along = AB.Dot(Direction);
			if (along.CompareTo(Num<T>.Zero) == 0) return null;
			var t = (Origin - A).Dot(Direction).Divide(along);
			if (t.CompareTo(Num<T>.Zero) < 0 || t.CompareTo(Num<T>.One) > 0) return null;
			return A + AB * t;
		}
	}
}
