using System;

namespace zaldarel.Geometry
{
	/// <summary>
	/// Rotation quaternion in double precision; w is the scalar part.
	/// </summary>
	public struct Quaternion
	{
		public double x, y, z, w;
		/// <summary>
		/// normalise scales the four parts to length 1.
		/// </summary>
		public Quaternion(double x, double y, double z, double w, bool normalise)
		{
			var length = normalise ? Math.Sqrt(x * x + y * y + z * z + w * w) : 1;
			this.x = x / length;
			this.y = y / length;
			this.z = z / length;
			this.w = w / length;
		}
		public static Quaternion Identity => new Quaternion(0, 0, 0, 1, false);
		public override string ToString() => "[" + x + ", " + y + ", " + z + ", " + w + "]";
	}
}
