/*
 * Detects byte order like ByteToShort, but from smoothness instead of a scoring function. Each
 * reading is decoded both ways, and the differences between consecutive values feed one variance
 * maintainer per order. After MinCount differences, the order whose differences vary much less is
 * locked in. Until then Update returns false and Short is left unchanged.
 */
using System;

namespace zaldarel.IMU
{
    public class ByteToShortByVariance
    {
        public double ThresholdRate;
        protected int MinCount;
        protected Int16 LastShort0, LastShort1;
        /// <summary>
        /// Reads the first maintainer's count but writes both; -1 marks that no earlier reading is
        /// stored yet.
        /// </summary>
        public int Count { get => Variance0.Count; set => Variance0.Count = Variance1.Count = value; }
        protected VarianceMaintainer<double> Variance0, Variance1;
        public Boolean Reverse;
        public Int16 Short;
  
        public ByteToShortByVariance(int MinCount = 10, Boolean Reverse = false, double ThresholdRate = 2)
        {
            this.MinCount = MinCount;
            this.Reverse = Reverse;
            this.ThresholdRate = ThresholdRate;
            Variance0 = new VarianceMaintainer<double>();
            Variance1 = new VarianceMaintainer<double>();
            Count = -1;
        }

        public Boolean Update(byte b0, byte b1)
        {
            if (MinCount == 0)
            {
                Short = Reverse ? ByteToShort.TwoByteToFloat(b1, b0) : ByteToShort.TwoByteToFloat(b0, b1);
                return true;
            }
            var CurrentShort0 = ByteToShort.TwoByteToFloat(b0, b1);
            var CurrentShort1 = ByteToShort.TwoByteToFloat(b1, b0);
            // The first pair only seeds the previous values, since a difference needs two
            // readings.
            if (Count == -1)
            {
                Count = 0;
                LastShort0 = CurrentShort0;
                LastShort1 = CurrentShort1;
                return false;
            }
            var V0 = CurrentShort0 - LastShort0;
            var V1 = CurrentShort1 - LastShort1;
            Variance0.Add(V0);
            Variance1.Add(V1);
            LastShort0 = CurrentShort0;
            LastShort1 = CurrentShort1;
            if (Count >= MinCount)
            {
                // Undecided while the smaller variance exceeds half the larger; Count is held at
                // MinCount so the test repeats on each further pair. Example: variances 400 and
                // 5,000,000 give 800 < 5,000,000, so the order with 400 wins.
                if (Math.Min(Variance0, Variance1) * 2 > Math.Max(Variance0, Variance1))
                {
                    Count = MinCount;
                }
                else
                {
                    MinCount = 0;
                    // Reverse becomes true when the swapped order, with b1 as the high byte,
                    // produced the smaller variance.
                    Reverse = Variance1 < Variance0;
                }
            }
            return false;
        }
    }
}
