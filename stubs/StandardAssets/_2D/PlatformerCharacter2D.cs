// Stand-in for Unity Standard Assets' PlatformerCharacter2D (UnityStandardAssets._2D): a 2D platform character
// moved as plain state, without physics. Move(move, crouch, jump) walks it sideways at move * m_MaxSpeed units a
// second (m_CrouchSpeed of that when crouching), turns it to face the way it walks (flipping its x scale), and a
// jump from the ground throws it up at m_JumpSpeed, falling back under gravity to the height it started at.
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class PlatformerCharacter2D : MonoBehaviour
    {
        [SerializeField] private float m_MaxSpeed = 10f;
        [SerializeField] private float m_JumpSpeed = 12f;
        [Range(0, 1)] [SerializeField] private float m_CrouchSpeed = .36f;

        private bool m_FacingRight = true;
        private bool m_Grounded = true;
        private float m_GroundY;
        private float m_VerticalSpeed;

        private void Awake()
        {
            m_GroundY = transform.position.y;
        }

        public void Move(float move, bool crouch, bool jump)
        {
            if (crouch) move *= m_CrouchSpeed;
            if (jump && m_Grounded)
            {
                m_Grounded = false;
                m_VerticalSpeed = m_JumpSpeed;
            }
            Vector3 position = transform.position;
            position.x += move * m_MaxSpeed * Time.deltaTime;
            if (!m_Grounded)
            {
                m_VerticalSpeed -= 9.81f * Time.deltaTime;
                position.y += m_VerticalSpeed * Time.deltaTime;
                if (position.y <= m_GroundY)
                {
                    position.y = m_GroundY;
                    m_Grounded = true;
                }
            }
            transform.position = position;

            if ((move > 0 && !m_FacingRight) || (move < 0 && m_FacingRight))
            {
                m_FacingRight = !m_FacingRight;
                Vector3 scale = transform.localScale;
                scale.x *= -1;
                transform.localScale = scale;
            }
        }
    }
}
