///<summary>
///Mananger基类
///</summary>
public class BaseManager<T> where T : new()
{
    /// <summary>
    /// Created lazily on the first GetInstance call; every later call returns that same object.
    /// </summary>
    private static T instance;

    public static T GetInstance()
    {
        if (instance == null)
        {
            instance = new T();
        }
        return instance;
    }
}
