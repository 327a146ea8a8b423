// Stand-in for the Unity engine's Animator (UnityEngine): the parameters the code sets, as plain state. A layer is in no
// state (IsName is false for every name and normalizedTime stays 0) until Play puts it in one, at the normalized time given
// (1: played through), where it stays. Of an animator controller there is what a scene gives with AddState (the
// stand-in's own call): a state that a bool parameter or a trigger leads into. Once the bool turns true (and no state
// plays), or once the trigger is set (from whatever plays, as a transition from any state), the state plays for its
// length, after the frame's Update, each event of its clip sent to the animator's object once its time has come; at its
// end, or once its bool turns false, the layer is in no state again.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        // How fast the animations play; 1 is normal speed.
        public float speed { get; set; } = 1f;

        private sealed class State
        {
            public string name;
            public string parameter;
            public float length;
            public AnimationEvent[] events;
        }

        // The controller's states, which a copy of the object shares.
        [SerializeField] private List<State> m_Controller = new List<State>();
        private State m_Playing;
        private float m_PlayTime;
        private int m_NextEvent;
        private static readonly List<Animator> s_Playing = new List<Animator>();

        public void AddState(string name, string parameter, float length, params AnimationEvent[] events)
        {
            m_Controller.Add(new State { name = name, parameter = parameter, length = length, events = events });
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
            if (value && m_Playing == null && m_Controller.Find(s => s.parameter == name) is State state)
            {
                Begin(state);
            }
            else if (!value && m_Playing != null && m_Playing.parameter == name)
            {
                Stop();
            }
        }

        private void Begin(State state)
        {
            m_Playing = state;
            m_PlayTime = 0f;
            m_NextEvent = 0;
            m_State = new AnimatorStateInfo(state.name, 0f);
            if (!s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
        }

        private void Stop()
        {
            m_Playing = null;
            m_State = new AnimatorStateInfo(null, 0f);
            s_Playing.Remove(this);
        }

        // The frame's animation step, after Update: the playing states move on by deltaTime.
        internal static void Tick(float deltaTime)
        {
            foreach (Animator animator in s_Playing.ToArray())
            {
                if (animator.m_Destroyed)
                {
                    s_Playing.Remove(animator);
                }
                else if (animator.enabled && animator.gameObject.activeInHierarchy)
                {
                    animator.Advance(deltaTime);
                }
            }
        }

        private void Advance(float deltaTime)
        {
            State state = m_Playing;
            m_PlayTime += deltaTime * speed;
            while (m_Playing == state && m_NextEvent < state.events.Length && state.events[m_NextEvent].time <= m_PlayTime)
            {
                gameObject.SendMessage(state.events[m_NextEvent++].functionName, null, SendMessageOptions.DontRequireReceiver);
            }
            if (m_Playing != state)
            {
                return;
            }
            if (m_PlayTime >= state.length)
            {
                Stop();
            }
            else
            {
                m_State = new AnimatorStateInfo(state.name, m_PlayTime / state.length);
            }
        }

        // A trigger that leads into a state plays it at once; any other stays set until a transition uses it, which none does.
        public void SetTrigger(string name)
        {
            if (m_Controller.Find(s => s.parameter == name) is State state)
            {
                Begin(state);
            }
            else
            {
                m_Triggers.Add(name);
            }
        }

        private AnimatorStateInfo m_State = new AnimatorStateInfo(null, 0f);

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            m_State = new AnimatorStateInfo(stateName, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return m_State;
        }
    }
}
