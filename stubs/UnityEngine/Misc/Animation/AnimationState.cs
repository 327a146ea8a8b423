// Stand-in for the Unity engine's AnimationState (UnityEngine): one clip of a legacy Animation, with its play time, speed,
// wrap mode and whether it is playing. Usable as a bool, as Unity's tracked references are.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
            name = clip.name;
        }

        internal AnimationClip clip { get; }

        internal bool playing { get; set; }

        public string name { get; }

        public float time { get; set; }

        public float speed { get; set; } = 1f;

        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public static implicit operator bool(AnimationState state)
        {
            return state != null;
        }
    }
}
