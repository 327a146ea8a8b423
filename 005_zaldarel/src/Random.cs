/*
 * A subtractive pseudo-random generator whose state is a 56-slot table plus two cursors, INext and
 * INextP. Setting Seed rebuilds the table in slots 1..55. Each InternalSample advances both
 * cursors, subtracts one table entry from another, stores the result back and returns it as a raw
 * integer in [0, MBIG). Every public draw scales that raw value.
 */
using System;

namespace zaldarel
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Random
    {
        private const int MBIG = int.MaxValue;
        private const int MSEED = 161803398;

        private int[] SeedArray;

        /// <summary>
        /// The setter stores the raw seed in slot 0 after building slots 1..55. The getter reads it
        /// back, and sampling never reads slot 0 because the cursors wrap to 1.
        /// </summary>
        [Serialize]
        public int Seed { get => SeedArray[0]; set {
            // Math.Abs cannot represent the absolute value of int.MinValue, so that seed maps to
            // MBIG.
            var ii = value == int.MinValue ? MBIG : Math.Abs(value);
            int mj = MSEED - ii;

            SeedArray = new int[56];
            SeedArray[55] = mj;
            var k = 1;

            for (var i = 1; i < 55; i++)
            {
                // Because 21 and 55 share no factor, 21*i mod 55 visits each of 1..54 once: i=1
                // gives 21, i=2 gives 42, i=3 gives 8.
                var ii2 = 21 * i % 55;
                SeedArray[ii2] = k;
                k = mj - k;
                if (k < 0) k += MBIG;
                mj = SeedArray[ii2];
            }

            // Four mixing passes subtract the entry 31 places further on, cycling within 1..55,
            // from each entry. Adding MBIG back keeps every value in [0, MBIG).
            for (var j = 1; j < 5; j++)
                for (var q = 1; q < 56; q++)
                {
                    SeedArray[q] -= SeedArray[1 + (q + 30) % 55];
                    if (SeedArray[q] < 0) SeedArray[q] += MBIG;
                }
            SeedArray[0] = value;
        } }

        [Serialize]
        public int INext;
        [Serialize]
        public int INextP;

        public Random() : this(Environment.TickCount) { }
        /// <summary>
        /// The default cursors 0 and 21 step to 1 and 22 on the first draw, so the two cursors stay
        /// 21 apart.
        /// </summary>
        public Random(int Seed, int INext = 0, int INextP = 21) { this.Seed = Seed; this.INext = INext; this.INextP = INextP; }

        protected virtual double Sample() => this.InternalSample() * (1.0 / MBIG);
        private int InternalSample()
        {
            int num;
            var num2 = this.INext;
            var num3 = this.INextP;
            if (++num2 >= 56) num2 = 1;
            if (++num3 >= 56) num3 = 1;
            num = SeedArray[num2] - SeedArray[num3];
            // Pulling MBIG down by one keeps results strictly below MBIG, so Sample() stays below
            // 1.
            if (num == MBIG) num--;
            if (num < 0) num += MBIG;
            SeedArray[num2] = num;
            this.INext = num2;
            this.INextP = num3;
            return num;
        }
        public virtual int NextInt => InternalSample();
        private double GetSampleForLargeRange()
        {
            var num = this.InternalSample();
            // A second draw picks the sign, so num ranges over -(MBIG-1)..MBIG-1. Adding MBIG-1
            // and dividing by 2*MBIG-1 maps that to [0, 1): -(MBIG-1) gives 0.
            var flag = this.InternalSample() % 2 == 0 ? true : false;
            if (flag) num = -num;
            double d = num;
            d += MBIG - 1;
            d /= 2L * MBIG - 1;
            return d;
        }

        public virtual int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue) throw new Exception("zaldarel Random ArgumentOutOfRangeException");
            var num = (long)maxValue - (long)minValue;
            // Spans that fit in int scale one Sample. For example, Next(3,8) has span 5, and
            // Sample 0.6 gives 3+3=6. Results lie in [minValue, maxValue), or equal minValue when
            // both bounds match.
            if (num <= int.MaxValue) return (int)(Sample() * num) + minValue;
            return (int)((long)(GetSampleForLargeRange() * num) + minValue);
        }
        public virtual int Next(int maxValue)
        {
            if (maxValue < 0) throw new Exception("zaldarel Random ArgumentOutOfRangeException");
            return (int)(this.Sample() * maxValue);
        }
        public bool NextBool => Next(2) == 1;
        public virtual double NextDouble() => this.Sample();
        public virtual void NextBytes(byte[] buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            // Each byte is the raw sample taken mod 256.
            for (var i = 0; i < buffer.Length; i++) buffer[i] = (byte)(InternalSample() % (byte.MaxValue + 1));
        }
    }
}
