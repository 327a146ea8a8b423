/*
 * Converts quaternions and vectors between the double-precision zaldarel.Geometry types and
 * Unity's float Quaternion and Vector3, one component at a time.
 */
using zaldarel.Geometry;
using UnityEngine;

namespace zaldarel.Bow
{
    public static class Extension
    {
        /// <summary>
        /// Casting each double to float can lose precision, and values beyond float range become
        /// infinity.
        /// </summary>
        public static UnityEngine.Quaternion ToUnityQuaternion(this zaldarel.Geometry.Quaternion q)
        {
            return new UnityEngine.Quaternion((float) q.x, (float) q.y, (float) q.z, (float) q.w);
        }

        public static Geometry.Quaternion Too0Quaternion(this UnityEngine.Quaternion q)
        {
            return new Geometry.Quaternion(q.x, q.y, q.z, q.w, false);
        }

        public static Vector3 ToUnityVector(this Vector<double> v)
        {
            return new Vector3((float) v.x, (float) v.y, (float) v.z);
        }

        public static Vector<double> Too0Vector(this Vector3 v)
        {
            return new Vector<double>(v.x, v.y, v.z);
        }
    }
}
