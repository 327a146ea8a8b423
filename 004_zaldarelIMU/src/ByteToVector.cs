/*
 * Decodes three byte pairs into x, y and z through three variance-based byte-order detectors, and
 * reports a vector once all three have locked.
 */
using zaldarel.Geometry;
using System;

namespace zaldarel.IMU
{
    public class ByteToVector
    {
        public ByteToShortByVariance[] ByteToShort;
        public Boolean[] Reverse { get =>new Boolean[] { ByteToShort[0].Reverse, ByteToShort[1].Reverse, ByteToShort[2].Reverse };}
        public Vector<double> Vector { get =>  new Vector<double>(ByteToShort[0].Short, ByteToShort[1].Short, ByteToShort[2].Short); }
        public ByteToVector(int MinCount = 10, Boolean Reverse = false, double ThresholdRate = 2)
        {
            ByteToShort = new ByteToShortByVariance[3];
            for (int i = 0; i < 3; i++) ByteToShort[i] = new ByteToShortByVariance(MinCount, Reverse, ThresholdRate);
        }
      
        public Boolean Update(byte xb0, byte xb1, byte yb0, byte yb1, byte zb0, byte zb1)
        {

            // All three detectors are updated on every call, unlike the && chains elsewhere, so
            // the axes detect in parallel; the result is true only when every axis decoded this
            // frame.
            var b1 = ByteToShort[0].Update(xb0, xb1);
            var b2 = ByteToShort[1].Update(yb0, yb1);
            var b3 = ByteToShort[2].Update(zb0, zb1);
            return b1 && b2 && b3;
        }
    }
}
