// Stand-in for the Unity engine's AnimationEvent (UnityEngine): a function of the animated object to call at a time of a
// clip.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }
}
