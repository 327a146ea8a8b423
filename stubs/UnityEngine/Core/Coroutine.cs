// Stand-in for the Unity engine's Coroutine (UnityEngine): a running IEnumerator of a MonoBehaviour. It runs
// at once up to its first yield, then resumes as Unity resumes it: null and other values the next frame after
// Update, WaitForSeconds(Realtime) when the time has passed, WaitForEndOfFrame after LateUpdate,
// AsyncOperation and Coroutine when they are done. A yielded IEnumerator runs nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_WaitFrame;
        double m_ResumeTime;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Step()
        {
            while (!m_Done && m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = yielded;
                m_WaitFrame = Time.frameCount;
                if (yielded is WaitForSeconds seconds) m_ResumeTime = Time.s_Time + seconds.m_Seconds;
                else if (yielded is WaitForSecondsRealtime realtime) m_ResumeTime = Time.s_Realtime + realtime.waitTime;
                return;
            }
            Stop();
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        // Whether the coroutine may resume now; endOfFrame tells which point of the frame this is.
        internal bool Ready(bool endOfFrame)
        {
            if (m_Done) return false;
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= m_WaitFrame) return false;
            if (m_Wait is WaitForSeconds) return Time.s_Time >= m_ResumeTime;
            if (m_Wait is WaitForSecondsRealtime) return Time.s_Realtime >= m_ResumeTime;
            if (m_Wait is AsyncOperation op) return op.isDone;
            if (m_Wait is Coroutine other) return other.m_Done;
            return true;
        }
    }
}
