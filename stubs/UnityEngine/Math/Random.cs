// Stand-in for the Unity engine's Random (UnityEngine): pseudo-random numbers. Range(int, int) excludes max,
// Range(float, float) includes it. InitState(seed) makes a run repeatable.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        /// <summary>
        /// Numbers come from System.Random, so a given seed gives a different sequence from the one
        /// Unity's generator produces for that seed.
        /// </summary>
        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        public static float value { get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive ? s_Random.Next(minInclusive, maxExclusive) : s_Random.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }

        public static Quaternion rotation
        {
            get
            {
                Quaternion q;
                float n;
                do
                {
                    q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    n = Quaternion.Dot(q, q);
                }
                while (n > 1f || n < 1e-6f);
                return q.normalized;
            }
        }
    }
}
