using System;

namespace zaldarel
{
    public static partial class Extension
    {
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC; a local time is converted to UTC first.
        /// </summary>
        public static long ToTimestampMilliseconds(this DateTime Time) => (long)(Time.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;
        /// <summary>
        /// A value in [Min, Max) from 64 random bits.
        /// </summary>
        public static long NextLong(this Random Random, long Min, long Max)
        {
            var bytes = new byte[8];
            Random.NextBytes(bytes);
            return Min + (long)(BitConverter.ToUInt64(bytes, 0) % (ulong)(Max - Min));
        }
        /// <summary>
        /// A random value around x, drawn as x times the mean of three uniform draws in [0, 2): a
        /// bell-shaped spread over [0, 2x) with mean x.
        /// </summary>
        public static double ThreeBinominalDistribution(this Random Random, double x)
            => x * (Random.NextDouble() + Random.NextDouble() + Random.NextDouble()) * 2 / 3;
    }
}
