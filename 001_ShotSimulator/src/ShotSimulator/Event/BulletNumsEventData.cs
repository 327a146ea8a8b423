using ProjectBase.Event;

namespace ShotSimulator.Event
{
    /// <summary>
    /// "OnBulletNumsChanged": rounds left in the magazine and its capacity.
    /// </summary>
    public class BulletNumsEventData : BaseEventData
    {
        public int magazineBulletNums;
        public int magazineCapacity;
    }
}
