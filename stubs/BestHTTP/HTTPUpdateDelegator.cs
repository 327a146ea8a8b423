// Stand-in for Best HTTP's HTTPUpdateDelegator (BestHTTP): the hidden DontDestroyOnLoad component that hands
// the events of the network threads to the engine's main thread, in its Update (so one frame after they came).
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BestHTTP
{
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> s_Events = new ConcurrentQueue<Action>();
        static HTTPUpdateDelegator s_Instance;

        // Called on the main thread before the first network work starts.
        internal static void CheckInstance()
        {
            if (s_Instance) return;
            GameObject go = new GameObject("HTTP Update Delegator");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<HTTPUpdateDelegator>();
        }

        // Any thread: runs the event on the main thread at the next frame.
        internal static void Post(Action e)
        {
            s_Events.Enqueue(e);
        }

        void Update()
        {
            int count = s_Events.Count;
            while (count-- > 0 && s_Events.TryDequeue(out Action e)) e();
        }
    }
}
