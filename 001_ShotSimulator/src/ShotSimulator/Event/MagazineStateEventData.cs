using ProjectBase.Event;
using ShotSimulator.Train.Info;

namespace ShotSimulator.Event
{
    /// <summary>
    /// "OnMagazineStateChanged": the magazine was taken out or put back; reloadedTime is the
    /// seconds between the two and is set on ReLoad only.
    /// </summary>
    public class MagazineStateEventData : BaseEventData
    {
        public MagazineState state;
        public float reloadedTime;
    }
}
