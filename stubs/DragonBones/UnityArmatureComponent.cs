// Stand-in for the DragonBones Unity runtime's UnityArmatureComponent (DragonBones): the component of an
// armature; its animation player is plain state (no skeleton is animated or drawn).
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour
    {
        Animation m_Animation;

        public Animation animation
        {
            get { return m_Animation ?? (m_Animation = new Animation()); }
        }
    }
}
