// Stand-in for the Unity engine's object pools (UnityEngine.Pool): only using lines name this namespace; the smallest declaration that makes it exist.
namespace UnityEngine.Pool
{
    public class ObjectPool<T> where T : class { }
}
