using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.Target
{
    /// <summary>
    /// Sphere target of the drills (prefab "Prefabs/SphereTarget"). Init sets its health, what
    /// takes health off (a click or the cursor resting on it) and how much (1 per event, or 1 per
    /// second of hovering), the health bar, and the motion along a path. Colours follow the
    /// cursor where the drill allows it.
    /// </summary>
    public class SphereShotTarget : BaseShotTarget
    {
        public Color defaultColor = Color.white;
        public Color onHoveringColor = Color.green;
        public Color onClickColor = Color.red;
        public bool onClickCanChangeColor = true;
        public bool onHoveringCanChangeColor = true;

        /// <summary>
        /// Index in the path of the point the target moves to next. A drill may set it before
        /// Init to start from that point.
        /// </summary>
        public int curTargetPosIndex;

        [SerializeField]
        private MeshRenderer meshRenderer;

        [SerializeField]
        private Slider healthBar;

        private float m_MaxHealth;
        private ReduceHealthTriggerType m_TriggerType;
        private ReduceHealthType m_ReduceType;
        private MotionType m_MotionType;
        private List<Vector3> m_Path;
        private float m_Speed;
        /// <summary>
        /// PingPong direction along the path: true walks to higher indices.
        /// </summary>
        private bool m_Forward = true;

        public float CurHealth { get; private set; }

        public void Init(int health, ReduceHealthTriggerType triggerType, bool showHealthBar, ReduceHealthType reduceType,
            MotionType motionType, Vector3 pos, List<Vector3> path = null, float speed = 5f)
        {
            m_MaxHealth = health;
            CurHealth = health;
            m_TriggerType = triggerType;
            m_ReduceType = reduceType;
            m_MotionType = motionType;
            m_Path = path;
            m_Speed = speed;
            m_Forward = true;

            transform.position = pos;
            healthBar.gameObject.SetActive(showHealthBar);
            healthBar.value = 1;
            SetColor(defaultColor);
        }

        public override void OnEnter()
        {
            if (IsRunning)
            {
                base.OnEnter();
                if (onHoveringCanChangeColor)
                {
                    SetColor(onHoveringColor);
                }
            }
        }

        public override void OnHovering()
        {
            if (IsRunning)
            {
                base.OnHovering();
                if (m_TriggerType == ReduceHealthTriggerType.OnHovering)
                {
                    ReduceHealth();
                }
            }
        }

        public override void OnClick()
        {
            if (IsRunning)
            {
                base.OnClick();
                if (onClickCanChangeColor)
                {
                    SetColor(onClickColor);
                }
                if (m_TriggerType == ReduceHealthTriggerType.OnClick)
                {
                    ReduceHealth();
                }
            }
        }

        public override void OnExit()
        {
            if (IsRunning)
            {
                base.OnExit();
                if (onHoveringCanChangeColor)
                {
                    SetColor(defaultColor);
                }
            }
        }

        /// <summary>
        /// Moves towards path[curTargetPosIndex] at m_Speed units per second and, on reaching it,
        /// picks the next point: Foreach goes round the path, PingPong turns at either end. A
        /// target that is not running stands still.
        /// </summary>
        private void Update()
        {
            if (!IsRunning || m_MotionType == MotionType.None || m_Path == null || m_Path.Count == 0)
                return;

            Vector3 next = m_Path[curTargetPosIndex];
            transform.position = Vector3.MoveTowards(transform.position, next, m_Speed * Time.deltaTime);
            if (transform.position != next)
                return;

            if (m_MotionType == MotionType.Foreach)
            {
                curTargetPosIndex = (curTargetPosIndex + 1) % m_Path.Count;
            }
            else if (m_Path.Count > 1)
            {
                if (curTargetPosIndex == (m_Forward ? m_Path.Count - 1 : 0))
                {
                    m_Forward = !m_Forward;
                }
                curTargetPosIndex += m_Forward ? 1 : -1;
            }
        }

        /// <summary>
        /// Per takes 1 for each click or hovered frame; Time takes the frame's duration, so
        /// hovering drains 1 per second. Health stops at 0.
        /// </summary>
        private void ReduceHealth()
        {
            float amount = m_ReduceType == ReduceHealthType.Per ? 1 : Time.deltaTime;
            CurHealth = Mathf.Max(0, CurHealth - amount);
            healthBar.value = CurHealth / m_MaxHealth;
        }

        private void SetColor(Color color)
        {
            meshRenderer.material.color = color;
        }
    }
}
