namespace VelnoVel
{
    /// <summary>
    /// Plain-class singleton: the first read of Instance builds the one T with new T().
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }
}
