// Stand-in for the Unity engine's WaitForSeconds (UnityEngine): a coroutine resumes once that much scaled
// game time has passed.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
}
