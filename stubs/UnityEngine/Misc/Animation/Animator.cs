// Stand-in for the Unity engine's Animator (UnityEngine): the parameters the code sets, as plain state. There is no
// animator controller, so a layer is in no state (IsName is false for every name and normalizedTime stays 0) until Play
// puts it in one, at the normalized time given (1: played through), where it stays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        // How fast the animations play; 1 is normal speed.
        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        // A trigger stays set until a transition uses it; with no controller none does.
        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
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
