namespace VelnoVel
{
    /// <summary>
    /// Lets a call pass at most once per interval; a refused call does not restart the interval.
    /// </summary>
    public class Throttler
    {
        private readonly long _intervalMs;
        private long _lastPassTime;

        public Throttler(long intervalMs)
        {
            _intervalMs = intervalMs;
        }

        public bool CanPass()
        {
            long now = TimeUtils.GetTimestamp();
            if (now - _lastPassTime < _intervalMs)
            {
                return false;
            }
            _lastPassTime = now;
            return true;
        }
    }
}
