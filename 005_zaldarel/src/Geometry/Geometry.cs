/*
 * Holds a process-wide handedness setting whose setter notifies the subscribed listeners. It also
 * has a generic determinant over four points, which Tetrahedron uses for its signed volume.
 */
using System;

namespace zaldarel.Geometry
{
	using System;

	public static class Geometry
	{
		public enum CoordinateSystemType : int { LeftHand, RightHand }
		static Action<CoordinateSystemType> OnCoordinateSystemChange;
		public static void AddCoordinateSystemListener(Action<CoordinateSystemType> action) => OnCoordinateSystemChange += action;
		static CoordinateSystemType _CoordinateSystem;
		/// <summary>
		/// Every assignment fires the listeners, even when the value does not change.
		/// </summary>
		public static CoordinateSystemType CoordinateSystem { get => _CoordinateSystem; set { _CoordinateSystem = value; OnCoordinateSystemChange?.Invoke(_CoordinateSystem); } }
		/// <summary>
		/// Returns the 3x3 determinant of the rows A-B, A-C and A-D by the rule of Sarrus. For
		/// example, A at the origin with B, C and D on unit x, y and z gives rows (-1,0,0),
		/// (0,-1,0) and (0,0,-1), and the result is -1.
		/// </summary>
		public static T Determinant<T>(in this Vector<T> A, in Vector<T> B, in Vector<T> C, in Vector<T> D)
			where T : IComparable<T>
		{
			var xAxis = A.x.Minus(B.x);
			var yAxis = A.y.Minus(B.y);
			var zAxis = A.z.Minus(B.z);

			var xAxis1 = A.x.Minus(C.x);
			var yAxis1 = A.y.Minus(C.y);
			var zAxis1 = A.z.Minus(C.z);

			var xAxis2 = A.x.Minus(D.x);
			var yAxis2 = A.y.Minus(D.y);
			var zAxis2 = A.z.Minus(D.z);

			var temp1 = xAxis.Multiply(yAxis1).Multiply(zAxis2).Plus(yAxis.Multiply(zAxis1).Multiply(xAxis2)).Plus(zAxis.Multiply(xAxis1).Multiply(yAxis2));
			var temp2 = zAxis.Multiply(yAxis1).Multiply(xAxis2).Plus(yAxis.Multiply(xAxis1).Multiply(zAxis2)).Plus(xAxis.Multiply(zAxis1).Multiply(yAxis2));
			return temp1.Minus(temp2);
		}
	}
}
