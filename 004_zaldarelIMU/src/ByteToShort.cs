/*
 * Decodes a signed 16-bit value from two bytes whose order may be unknown. In detection mode each
 * pair is scored both ways with the supplied CorrectRate function, and once MinCount pairs clearly
 * favour one order, Reverse is fixed and later calls decode with it. A MinCount of 0 skips
 * detection, so CorrectRate may then be null.
 */
using zaldarel.Geometry;
using System;

namespace zaldarel.IMU
{
    public class ByteToShort
    {
        /// <summary>
        /// Treats high as the most significant byte on any platform endianness; for example high
        /// 0x01, low 0x02 gives 258, and high 0xFF, low 0xFE gives -2.
        /// </summary>
        public static Int16 TwoByteToFloat(Byte high, Byte low)
        {
            if (BitConverter.IsLittleEndian)
                return BitConverter.ToInt16(new byte[] { low, high }, 0);
            else
                return BitConverter.ToInt16(new byte[] { high, low }, 0);
        }
        /// <summary>
        /// Scores one candidate reading; detection treats an average score below 0.5 as
        /// implausible.
        /// </summary>
        protected Func<Int16, double> CorrectRate;
        public int MinCount;
        protected int Count;
        /// <summary>
        /// Running sums of scores for the (b0, b1) order and the swapped (b1, b0) order.
        /// </summary>
        protected double CorrectRate0, CorrectRate1;
        public Boolean Reverse;
        public Int16 Short;
        public ByteToShort(Func<Int16, double> CorrectRate, int MinCount = 10, Boolean Reverse = false)
        {
            this.CorrectRate = CorrectRate;
            this.MinCount = MinCount;
            Count = 0;
            this.Reverse = Reverse;
        }
       
        public Boolean Update(byte b0, byte b1)
        {
            if(MinCount==0)
            {
                Short = Reverse ? TwoByteToFloat(b1, b0) : TwoByteToFloat(b0, b1);
                return true;
            }
            var Short0 = TwoByteToFloat(b0, b1);
            var Short1 = TwoByteToFloat(b1, b0);
            CorrectRate0 += CorrectRate(Short0);
            CorrectRate1 += CorrectRate(Short1);
            Count++;
            if(Count>=MinCount)
            {
                // If both orders average below 0.5, neither decodes plausibly, so an exception
                // carrying the current bytes is thrown.
                if(CorrectRate0/Count<0.5&&CorrectRate1/Count<0.5) throw new Exception("zaldarel ByteToShort Bad Hardware Data. Current Data: " + b0.ToString() + " " + b1.ToString());
                // Orders scoring within 0.25 per sample of each other stay undecided; scores keep
                // accumulating and the test repeats on every later pair.
                if (Math.Abs( CorrectRate0 - CorrectRate1)/MinCount<0.25) return false;
                MinCount = 0;
                // Reverse becomes true when the swapped order scored higher. Example with MinCount
                // 10: sums of 9 and 3 differ by 0.6 per sample, so Reverse is false. The deciding
                // call still returns false, and Short is first set on the next call.
                Reverse = CorrectRate0 < CorrectRate1;
            }
            return false;
        }
    }
}
