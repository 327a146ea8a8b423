/*
 * Vector2 helpers: projection onto another vector, e.g. (3,4) onto (2,0) gives (3,0), and
 * Manhattan length, e.g. (3,-4) gives 7.
 */
using UnityEngine;

namespace CALRAREX.Unity
{
	public static class CALRAREXMath
	{
		// 矢量投影，化为水平量与竖直量
		public static Vector2 Project(this Vector2 vector, Vector2 onNormal)
		{
			float a = Vector2.Dot(vector, onNormal);
			float b = onNormal.sqrMagnitude;
			// A near-zero direction yields zero rather than dividing by it.
			if (b < Mathf.Epsilon)
				return Vector2.zero;
			else
				return (a / b) * onNormal;
		}
		// 曼哈顿距离
		public static float LengthManhattan(this Vector2 v) => System.Math.Abs(v.x) + System.Math.Abs(v.y);

		// 计算曼哈顿距离
		public static double LengthManhattan(Vector2 v1, Vector2 v2) => (v1 - v2).LengthManhattan();
	}
}
