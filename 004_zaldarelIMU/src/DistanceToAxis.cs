/*
 * Keeps speed, acceleration, timing and distance state; the constructor starts with an empty
 * LastSpeed, an empty sorted queue and Distance 0.6, leaving the other fields at their defaults.
 */
using zaldarel.Geometry;

namespace zaldarel.IMU
{
    public class DistanceToAxis
    {
        private Vector<double> LastSpeed, LastAcc, LockAcc;
        private double LockMS, LastGapMS;

        private Vector<double> Speed;

        SortedQueue<double> DistanceQueue;
        private double Distance;

        public DistanceToAxis()
        {
            LastSpeed = new Vector<double>();
            DistanceQueue = new SortedQueue<double>();
            Distance = 0.6;
        }
    }
}
