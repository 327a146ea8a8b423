// Stand-in for DOTween's DOTween class (DG.Tweening, Demigiant): makes sequences and value tweens and plays
// every tween on the engine's frames. The first tween creates a hidden DontDestroyOnLoad object whose Update
// moves each playing tween on by Time.deltaTime (Time.unscaledDeltaTime for SetUpdate(true)), in safe mode.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Driver;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(null, getter, setter, endValue, duration);
        }

        // The same, for a shortcut: the tween dies with its target.
        internal static Tweener To(UnityEngine.Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                float start = getter();
                return t => setter(start + (endValue - start) * t);
            });
        }

        // Whole numbers: the value is rounded to the nearest integer.
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new Tweener(duration, null, () =>
            {
                int start = getter();
                return t => setter((int)Math.Round(start + (endValue - start) * (double)t));
            });
        }

        // Kills every playing tween (completing it first when asked) and returns how many.
        public static int KillAll(bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.m_Active || t.m_Nested) continue;
                t.Kill(complete);
                killed++;
            }
            return killed;
        }

        internal static void Add(Tween t)
        {
            s_Tweens.Add(t);
            if (s_Driver) return;
            GameObject go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Driver = go.AddComponent<DOTweenComponent>();
        }

        // In safe mode, DOTween's default, a tween whose setter or callback throws (its objects gone with their scene,
        // say) is killed, and the error shown as a warning.
        internal static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.m_Active || t.m_Nested) continue;
                try
                {
                    t.Advance(t.m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime, false);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween safe mode: a tween stopped on an error in it: " + e.GetType().Name + ": " + e.Message);
                    t.Kill();
                }
            }
            s_Tweens.RemoveAll(t => !t.m_Active || t.m_Nested);
        }
    }
}
