using System;

namespace zaldarel.Geometry
{
	/// <summary>
	/// Half-line from Origin along Direction.
	/// </summary>
	public class Ray<T> where T : IComparable<T>
	{
		public Vector<T> Origin { get; }
		public Vector<T> Direction { get; }
		public Ray(in Vector<T> Origin, in Vector<T> Direction)
		{
			this.Origin = Origin;
			this.Direction = Direction;
		}
	}
}
