// Stand-in for the Unity engine's WaitForSecondsRealtime (UnityEngine): a coroutine resumes once that much
// unscaled time (Time.realtimeSinceStartup) has passed.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }
}
