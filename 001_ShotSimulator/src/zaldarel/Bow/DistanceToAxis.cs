/*
 * Holds private state for acceleration, speed, time gaps and a sorted queue of distance values;
 * construction only sets Distance to 0.6.
 */
using zaldarel.Geometry;

namespace zaldarel.Bow
{
    public class DistanceToAxis
    {
        Vector<double> LastAcc;
        Vector<double> LockAcc;
        double LockMS;

        double LastGapMS;
        Vector<double> Speed;

        SortedQueue<double> DistanceQueue = new SortedQueue<double>();

        public DistanceToAxis()
        {
            Distance = 0.6;
        }

        double Distance;
        Vector<double> LastSpeed;
    }
}
