// Stand-in for the Unity engine's AsyncOperation (UnityEngine): work that completes at a frame start. The engine
// polls each pending operation once per frame; when its step reports done, isDone turns true, progress
// reaches 1 and `completed` fires. Scene loads, Resources.LoadAsync and web requests are built on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();

        readonly Func<AsyncOperation, bool> m_Step;
        Action<AsyncOperation> m_Completed;

        internal AsyncOperation(Func<AsyncOperation, bool> step)
        {
            m_Step = step;
            allowSceneActivation = true;
            s_Pending.Add(this);
        }

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        internal static void PollAll()
        {
            foreach (AsyncOperation op in s_Pending.ToArray())
            {
                bool done;
                try
                {
                    done = op.m_Step(op);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (!done) continue;
                s_Pending.Remove(op);
                op.progress = 1f;
                op.isDone = true;
                op.m_Completed?.Invoke(op);
            }
        }
    }
}
