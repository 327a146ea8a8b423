// Stand-in for the Unity engine's transform jobs (UnityEngine.Jobs): only using lines name this namespace; the smallest declaration that makes it exist.
namespace UnityEngine.Jobs
{
    public struct TransformAccessArray { }
}
