/*
 * Decodes a frame of consecutive byte pairs into several signed 16-bit channels with a fixed byte
 * order. The channels are exposed by signed 1-based index, either singly or as a three-component
 * vector.
 */
using zaldarel.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.IMU
{
    public class ByteToShorts
    {
        public ByteToShort[] ByteToShort;
        public Boolean[] Reverse { get {   Boolean[] A = new Boolean[ByteToShort.Length]; foreach (var i in ByteToShort.Index()) A[i] = ByteToShort[i].Reverse; return A; } }
        /// <summary>
        /// Index 0 yields 0, k &gt; 0 yields channel k-1, and -k yields channel k-1 negated, so
        /// Short(-2) is the negated second channel; this lets callers remap and flip axes.
        /// </summary>
        public Int16 Short(int Index) => Index == 0 ? (Int16)0 : Index > 0 ? ByteToShort[Index - 1].Short : (Int16)(-ByteToShort[-Index - 1].Short);
        public Vector<double> Vector(int xIndex = 1, int yIndex = 2, int zIndex = 3) => new Vector<double>(Short(xIndex), Short(yIndex), Short(zIndex));
        public Vector<double> Vector(Vector<int> Index) => new Vector<double>(Short(Index.x), Short(Index.y), Short(Index.z));

        public ByteToShorts(int Count, Boolean Reverse = false)
        {
            ByteToShort = new ByteToShort[Count];
            foreach (var i in ByteToShort.Index())
                ByteToShort[i] = new ByteToShort(null, 0, Reverse);
        }
        public Boolean Update(IEnumerable<Byte> b)
        {
            Boolean R = true;
            foreach (var i in ByteToShort.Index())
            {
                var n = i*2;
                // Channel i reads bytes 2i and 2i+1, so b needs at least twice as many bytes as
                // there are channels; && stops feeding later channels once one returns false.
                R = R && ByteToShort[i].Update(b.ElementAt(n), b.ElementAt(n + 1));
            }
            return R;
        }
    }
}
