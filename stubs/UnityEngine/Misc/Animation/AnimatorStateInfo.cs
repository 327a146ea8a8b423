// Stand-in for the Unity engine's AnimatorStateInfo (UnityEngine): the state an Animator layer is in, and how far through
// it (in loops of the state's length).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            return m_Name != null && m_Name == name;
        }
    }
}
