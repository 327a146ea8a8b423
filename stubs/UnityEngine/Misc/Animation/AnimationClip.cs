// Stand-in for the Unity engine's AnimationClip (UnityEngine): an animation asset, with its length in seconds; a blank
// placeholder (length 0), as Resources gives for art.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; private set; }
    }
}
