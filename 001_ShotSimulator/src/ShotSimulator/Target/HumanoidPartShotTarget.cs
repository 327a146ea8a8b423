/*
 * Represents one hit zone of a humanoid. When running, a click first runs the zone's own
 * components through the base dispatcher. It then reports the zone to its owning
 * HumanoidShotTarget, which applies damage according to PartType.
 */
using UnityEngine;

namespace ShotSimulator.Target{
    public class HumanoidPartShotTarget : BaseShotTarget
    {
        [SerializeField]
        private HumanoidPartType m_HumanoidPartType;

        [SerializeField]
        private HumanoidShotTarget m_HumanoidShotTarget;
                
        public HumanoidShotTarget DependTarget { get { return m_HumanoidShotTarget; } }

        public HumanoidPartType PartType { get { return m_HumanoidPartType; } }

        [SerializeField]
        private SkinnedMeshRenderer skinnedMeshRenderer;

        [SerializeField]
        private int partMaterialIndex;
    
        public override void OnClick()
        {
            if (IsRunning)
            {
                base.OnClick();
                m_HumanoidShotTarget.CauseHumanoidPartReduceHP(this);
            }
        }

        public void SetColor(Color color)
        {
            // Tints only the material slot at partMaterialIndex on the assigned skinned mesh.
            skinnedMeshRenderer.materials[partMaterialIndex].color = color;
        }
    }
}
