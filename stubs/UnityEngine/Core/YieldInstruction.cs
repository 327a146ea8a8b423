// Stand-in for the Unity engine's YieldInstruction (UnityEngine): base of the things a coroutine can wait on.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
