// Stand-in for DOTween's Tweener (DG.Tweening, Demigiant): a tween of one value. The start value is read from
// the target when the tween first plays, and each frame the eased progress (SetEase; OutQuad by default) moves
// the value from there to the end value. A tween made by a shortcut dies with its target object.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        readonly Func<Action<float>> m_Startup;
        readonly UnityEngine.Object m_Target;
        Action<float> m_Apply;
        Ease m_Ease = Ease.OutQuad;

        // startup reads the start value and returns the setter that takes the eased progress (0..1).
        internal Tweener(float duration, UnityEngine.Object target, Func<Action<float>> startup)
        {
            m_Duration = duration;
            m_Target = target;
            m_Startup = startup;
        }

        public Tweener SetEase(Ease ease)
        {
            m_Ease = ease;
            return this;
        }

        bool TargetGone()
        {
            if (ReferenceEquals(m_Target, null) || m_Target) return false;
            m_Active = false;
            return true;
        }

        internal override void Goto(float from, float to, bool atStart)
        {
            if (TargetGone()) return;
            if (m_Apply == null) m_Apply = m_Startup();
            m_Apply(EaseCurve.Evaluate(m_Ease, m_Duration > 0f ? Mathf.Clamp01(to / m_Duration) : 1f));
        }

        internal override void GotoStart()
        {
            if (m_Apply != null && !TargetGone()) m_Apply(0f);
        }
    }
}
