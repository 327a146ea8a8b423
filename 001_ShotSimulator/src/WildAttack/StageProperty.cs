/*
 * Base for stage props: holds shared config, cooldown, audio, animator and particle references,
 * and requires each prop to implement PropTrigger and ResetProp.
 */
using UnityEngine;
using WildAttack;

namespace WildAttack
{
    public abstract class StageProperty: MonoBehaviour
    {
        protected StagePropertyType propType;
        protected StagePropertyData propData;
        protected bool ableTrigger;
        protected float cdLimit;
        protected AudioSource audioSource;
        protected Animator anim;
        protected Transform particle;
        public abstract void PropTrigger(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First);
        public abstract void ResetProp();
    }
}
