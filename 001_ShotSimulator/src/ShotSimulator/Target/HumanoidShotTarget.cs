/*
 * Tracks the health of a humanoid made of HumanoidPartShotTarget zones. InitHumanoidShotTarget
 * sets health, clears the hit log, moves the target and switches every listed part and the target
 * to running. Parts then report hits through CauseHumanoidPartReduceHP, which lowers Health and
 * logs the part type. The Health setter keeps the slider and its colour in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.Target{
    public class HumanoidShotTarget : MonoBehaviour
    {
        [SerializeField]
        protected List<HumanoidPartShotTarget> m_HumanoidParts = new List<HumanoidPartShotTarget>();

        /// <summary>
        /// Logs part types in the order they were hit. Types that deal no damage are still
        /// recorded.
        /// </summary>
        public List<HumanoidPartType> m_CauseHumanoidPartReduceHPOrder = new List<HumanoidPartType>();

        private float m_Health;
        public float m_MaxHealth;

        public float Health
        {
            get
            {
                return m_Health;
            }
            protected set
            {
                m_Health = value;

                // Example with a max of 3: health 2 shows cyan at 2/3 of the bar, and health 1
                // turns red at 1/3.
                if(m_Health > 1)
                {
                    healthBarImage.color = new Color(0, 1, 1);
                }
                else
                {
                    healthBarImage.color = Color.red;
                }
                
                healthBar.value = m_Health / m_MaxHealth;
            }
        }

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private Slider healthBar;
        public Image healthBarImage;

        public bool IsRunning { get; set; }

        public void InitHumanoidShotTarget(float health, Vector3 origin)
        {
            m_MaxHealth = health;
            // The max must be set first, because the setter divides by it to fill the bar.
            Health = health;

            m_CauseHumanoidPartReduceHPOrder.Clear();

            gameObject.transform.position = origin;

            foreach (var part in m_HumanoidParts)
            {
                part.IsRunning = true;
            }

            IsRunning = true;
        }

        protected void Update()
        {
            if (!IsRunning)
                return;

            // While running, the health canvas turns toward the camera tagged as main on every
            // frame.
            m_Canvas.gameObject.transform.LookAt(Camera.main.transform);                      
        }

        public virtual void CauseHumanoidPartReduceHP(HumanoidPartShotTarget part)
        {
            var type = part.PartType;
            switch (type)
            {
                case HumanoidPartType.Head:
                    // A head hit empties health in one step, whatever the current value.
                    Health = 0;
                    break;
                case HumanoidPartType.Body:
                    Health -= 1;
                    break;
                default:
                    break;
            }

            m_CauseHumanoidPartReduceHPOrder.Add(part.PartType);
        }
    }
}
