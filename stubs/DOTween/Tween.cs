// Stand-in for DOTween's Tween (DG.Tweening, Demigiant): the playhead that tweeners and sequences share.
// A tween plays on the engine's frames (see DOTween), on scaled time unless SetUpdate(true) asks for unscaled
// time. SetLoops(n) plays it n times (-1 = forever), each loop starting again from the start values. At the end
// it calls onComplete and is killed. Kill stops it where it is, Complete sends it to its end (not with infinite
// loops), Restart rewinds it and plays it again. A tween appended to a Sequence is driven by that sequence.
namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal float m_Duration;
        internal int m_Loops = 1;
        internal bool m_Unscaled;
        internal bool m_Active = true;
        internal bool m_Complete;
        internal bool m_Nested;
        internal float m_Position;
        internal bool m_AtLoopStart = true;
        int m_CompletedLoops;

        internal Tween()
        {
            DOTween.Add(this);
        }

        public Tween SetLoops(int loops)
        {
            m_Loops = loops;
            return this;
        }

        public Tween SetUpdate(bool isIndependentUpdate)
        {
            m_Unscaled = isIndependentUpdate;
            return this;
        }

        public bool IsActive() { return m_Active; }

        public bool IsComplete() { return m_Complete; }

        public void Kill(bool complete = false)
        {
            if (!m_Active || m_Nested) return;
            if (complete) Complete();
            m_Active = false;
        }

        public void Complete()
        {
            if (!m_Active || m_Nested || m_Complete || m_Loops < 0) return;
            Advance(0f, true);
        }

        public void Restart(bool includeDelay = true, float changeDelayTo = -1)
        {
            if (!m_Active || m_Nested) return;
            Rewind();
            m_CompletedLoops = 0;
            m_Complete = false;
        }

        internal void Rewind()
        {
            GotoStart();
            m_Position = 0f;
            m_AtLoopStart = true;
        }

        // Moves the playhead dt seconds on (or to the very end), through the loops.
        internal void Advance(float dt, bool toEnd)
        {
            while (m_Active && !m_Complete)
            {
                float to = m_Position + dt;
                if (!toEnd && to < m_Duration)
                {
                    Goto(m_Position, to, m_AtLoopStart);
                    m_Position = to;
                    m_AtLoopStart = false;
                    return;
                }
                Goto(m_Position, m_Duration, m_AtLoopStart);
                if (!m_Active) return;
                dt = to - m_Duration;
                m_CompletedLoops++;
                if (m_Loops >= 0 && m_CompletedLoops >= m_Loops)
                {
                    m_Position = m_Duration;
                    m_AtLoopStart = false;
                    m_Complete = true;
                    onComplete?.Invoke();
                    if (!m_Nested) m_Active = false;
                    return;
                }
                Rewind();
                // A loop of zero length plays once a frame.
                if (m_Duration <= 0f) return;
            }
        }

        // Applies the part of one loop between from and to; atStart says that what sits at `from` is still due.
        internal abstract void Goto(float from, float to, bool atStart);

        // Puts the targets back to the values they started from.
        internal abstract void GotoStart();
    }
}
