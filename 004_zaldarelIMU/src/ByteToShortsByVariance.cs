/*
 * Works like ByteToShorts, except that each channel detects its own byte order from the variance
 * of successive differences. Update therefore returns false until every channel has locked.
 */
using zaldarel.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.IMU
{
    public class ByteToShortsByVariance
    {
        public ByteToShortByVariance[] ByteToShort;
        public Boolean[] Reverse { get {   Boolean[] A = new Boolean[ByteToShort.Length]; foreach (var i in ByteToShort.Index()) A[i] = ByteToShort[i].Reverse; return A; } }
        /// <summary>
        /// Same signed 1-based selection: 0 gives 0 and a negative index negates the channel.
        /// </summary>
        public Int16 Short(int Index) => Index == 0 ? (Int16)0 : Index > 0 ? ByteToShort[Index - 1].Short : (Int16)(-ByteToShort[-Index - 1].Short);
        public Vector<double> Vector(int xIndex = 1, int yIndex = 2, int zIndex = 3) => new Vector<double>(Short(xIndex), Short(yIndex), Short(zIndex));
        public Vector<double> Vector(Vector<int> Index) => new Vector<double>(Short(Index.x), Short(Index.y), Short(Index.z));

        public ByteToShortsByVariance(int Count, int MinCount = 10, Boolean Reverse = false, double ThresholdRate = 2)
        {
            ByteToShort = new ByteToShortByVariance[Count];
            foreach (var i in ByteToShort.Index())
                ByteToShort[i] = new ByteToShortByVariance(MinCount, Reverse, ThresholdRate);
        }
        public Boolean Update(IEnumerable<Byte> b)
        {
            Boolean R = true;
            foreach (var i in ByteToShort.Index())
            {
                var n = i*2;
                // Because && short-circuits, while one channel is still detecting, the channels
                // after it receive no pairs. They begin detecting only after all earlier channels
                // have locked.
                R = R && ByteToShort[i].Update(b.ElementAt(n), b.ElementAt(n + 1));
            }
            return R;
        }
    }
}
