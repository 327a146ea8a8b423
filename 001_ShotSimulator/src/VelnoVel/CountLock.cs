namespace VelnoVel
{
    /// <summary>
    /// A counting lock: each Lock needs its own Unlock before the lock counts as released.
    /// </summary>
    public class CountLock
    {
        private int _count;

        public void Lock()
        {
            _count++;
        }

        public void Unlock()
        {
            if (_count > 0)
            {
                _count--;
            }
        }

        public bool IsReleased()
        {
            return _count == 0;
        }
    }
}
