using ProjectBase.Event;

namespace ShotSimulator.Event
{
    /// <summary>
    /// "OnChamberStateUpdated": whether a round is chambered.
    /// </summary>
    public class ChamberStateEventData : BaseEventData
    {
        public bool IsChambered;
    }
}
