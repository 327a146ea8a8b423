/*
 * Small numeric helpers: clamps for several numeric types, the angle of a vector against the x
 * axis, vector projection and Manhattan length. Some are written as extension methods on Unity's
 * Vector2 and on the zaldarel Vector.
 */
using zaldarel.Geometry2D.Float;
using UnityEngine;

namespace o0InfraredLocate.CALRAREX
{
    public static class CALRAREXMath
    {
        /// <summary>
        /// Min is applied before Max, so the result is never below min. If min is greater than max,
        /// the result is min.
        /// </summary>
        public static float Clamp(float value,float min,float max)=>System.Math.Max(min,System.Math.Min(max,value));
        public static double Clamp(double value,double min,double max)=> System.Math.Max(min,System.Math.Min(max,value));
        public static int Clamp(int value,int min,int max)=> System.Math.Max(min,System.Math.Min(max,value));
        public static uint Clamp(uint value,uint min,uint max)=> System.Math.Max(min,System.Math.Min(max,value));
        public static short Clamp(short value,short min,short max)=> System.Math.Max(min,System.Math.Min(max,value));
        public static ushort Clamp(ushort value,ushort min,ushort max)=> System.Math.Max(min,System.Math.Min(max,value));
        /// <summary>
        /// Atan2 returns -180 to 180 degrees, and negative angles are shifted by 360, so the result
        /// lies in [0, 360). For example, (0, -1) gives -90, which becomes 270.
        /// </summary>
        public static float DegreeToXAxis(this Vector v)
        {
            var degree = System.Math.Atan2(v.y, v.x) * 180 / System.Math.PI;
            if(degree < 0) degree += 360;
            return (float)degree;
        }

        /// <summary>将v1投影到v2</summary>
        public static Vector2 Project(this Vector2 vector, Vector2 onNormal)
        {
            var dot = Vector2.Dot(vector, onNormal);
            var sqrMagnitude = onNormal.sqrMagnitude;
            // Guards against dividing by a near-zero length. Projecting onto a zero vector returns
            // zero instead of NaN.
            if (sqrMagnitude < Mathf.Epsilon)
                return Vector2.zero;
            return ( dot / sqrMagnitude) * onNormal;
        }

        public static float LengthManhattan(this Vector2 v)
        {
            return Mathf.Abs(v.x) + Mathf.Abs(v.y);
        }

        /// <summary>
        /// The sum is computed in float and widened to double on return.
        /// </summary>
        public static double LengthManhattan(Vector2 v1, Vector2 v2) => (v1 - v2).LengthManhattan();
    }
}
