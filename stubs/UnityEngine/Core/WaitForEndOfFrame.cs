// Stand-in for the Unity engine's WaitForEndOfFrame (UnityEngine): a coroutine resumes at the end of the
// current frame, after LateUpdate.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
