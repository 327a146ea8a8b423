/*
 * Gives the current UTC Unix time in milliseconds, which Throttler uses to space its calls.
 */
using System;

namespace VelnoVel
{
    public static class TimeUtils
    {
        public static long GetTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
