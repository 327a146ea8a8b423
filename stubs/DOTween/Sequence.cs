// Stand-in for DOTween's Sequence (DG.Tweening, Demigiant): a timeline of tweens, pauses and callbacks, played
// as one tween. Append puts a tween after everything before it (the sequence drives it from then on),
// AppendInterval adds a pause, AppendCallback a call at that point, PrependInterval a pause before it all.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
        }

        readonly List<Item> m_Items = new List<Item>();

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            t.m_Nested = true;
            m_Items.Add(new Item { At = m_Duration, Tween = t });
            m_Duration += t.m_Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Items.Add(new Item { At = m_Duration, Callback = callback });
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            foreach (Item item in m_Items) item.At += interval;
            m_Duration += interval;
            return this;
        }

        internal override void Goto(float from, float to, bool atStart)
        {
            // Items are in time order; a callback may kill the sequence.
            foreach (Item item in m_Items.ToArray())
            {
                if (!m_Active || item.At > to) return;
                if (item.Callback != null)
                {
                    if (item.At > from || atStart) item.Callback();
                    continue;
                }
                Tween t = item.Tween;
                if (t.m_Complete) continue;
                float local = Mathf.Min(to - item.At, t.m_Duration);
                t.Goto(Mathf.Max(0f, from - item.At), local, from < item.At || (atStart && from <= item.At));
                if (local >= t.m_Duration)
                {
                    t.m_Complete = true;
                    t.onComplete?.Invoke();
                }
            }
        }

        internal override void GotoStart()
        {
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                Tween t = m_Items[i].Tween;
                if (t == null) continue;
                t.GotoStart();
                t.m_Complete = false;
            }
        }
    }
}
