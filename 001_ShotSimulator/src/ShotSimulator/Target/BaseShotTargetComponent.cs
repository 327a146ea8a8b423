/*
 * Abstract base for behaviour pieces of a shot target. Each one keeps the BaseShotTarget it was
 * given when built and must implement the enter, hover, update, fixed-update, click and exit
 * hooks.
 */
using UnityEngine;

namespace ShotSimulator.Target
{
    public abstract class BaseShotTargetComponent
    {
        public bool enable;//靶子状态
        /// <summary>
        /// 靶子本体
        /// </summary>
        protected BaseShotTarget m_Target;
        public BaseShotTargetComponent(BaseShotTarget target)
        {
            m_Target = target;
        }

        public abstract void OnEnter();

        public abstract void OnHovering();

        public abstract void OnUpdate();

        public abstract void OnFixedUpdate();

        public abstract void OnClick();

        public abstract void OnExit();
    }
}
