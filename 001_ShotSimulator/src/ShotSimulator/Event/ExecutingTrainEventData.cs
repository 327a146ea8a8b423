using ProjectBase.Event;

namespace ShotSimulator.Event
{
    /// <summary>
    /// "OnExecutingTrainDataUpdated": targets left of the drill's total in count mode.
    /// </summary>
    public class ExecutingTrainEventData : BaseEventData
    {
        public int maxNumber;
        public int currentNumber;
    }
}
