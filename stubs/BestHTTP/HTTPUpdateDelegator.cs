// Stand-in for Best HTTP's HTTPUpdateDelegator (BestHTTP): the hidden DontDestroyOnLoad component that hands
// the events of the network threads to the engine's main thread, in its Update (so one frame after they came).
// Events for a delegator that is gone (the player ended) are dropped.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        readonly ConcurrentQueue<Action> m_Events = new ConcurrentQueue<Action>();
        static HTTPUpdateDelegator s_Instance;

        // Called on the main thread before network work starts; gives the delegator that runs its events.
        internal static HTTPUpdateDelegator CheckInstance()
        {
            if (s_Instance) return s_Instance;
            GameObject go = new GameObject("HTTP Update Delegator");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<HTTPUpdateDelegator>();
            return s_Instance;
        }

        // Any thread: runs the event on the main thread at the next frame.
        internal void Post(Action e)
        {
            m_Events.Enqueue(e);
        }

        void Update()
        {
            int count = m_Events.Count;
            while (count-- > 0 && m_Events.TryDequeue(out Action e)) e();
        }
    }
}
