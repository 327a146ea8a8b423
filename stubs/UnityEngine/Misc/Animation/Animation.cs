// Stand-in for the Unity engine's legacy Animation (UnityEngine): the clips of an object and which of them plays, as plain
// state; nothing is sampled.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private List<AnimationClip> m_Animations = new List<AnimationClip>();

        private readonly List<AnimationState> m_States = new List<AnimationState>();

        private List<AnimationState> states
        {
            get
            {
                foreach (AnimationClip clip in m_Animations)
                {
                    if (m_States.Find(s => s.clip == clip) == null)
                    {
                        m_States.Add(new AnimationState(clip));
                    }
                }
                return m_States;
            }
        }

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public int GetClipCount()
        {
            return states.Count;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        // Plays the clip alone, from its current time; false when there is none of that name.
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                return false;
            }
            foreach (AnimationState state in states)
            {
                state.playing = state == target;
            }
            return true;
        }

        // Without blending, the fade ends at once: the clip plays alone.
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        // Stops the clip and rewinds it.
        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.playing = false;
                state.time = 0f;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToArray().GetEnumerator();
        }
    }
}
