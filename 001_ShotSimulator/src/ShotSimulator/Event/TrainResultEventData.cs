using ProjectBase.Event;
using ShotSimulator.Train.Info;

namespace ShotSimulator.Event
{
    /// <summary>
    /// "OnTrainResultMetricsDataUpdated": the new value of one metric of the running drill.
    /// </summary>
    public class TrainResultEventData : BaseEventData
    {
        public MetricsType type;
        public double value;
    }
}
