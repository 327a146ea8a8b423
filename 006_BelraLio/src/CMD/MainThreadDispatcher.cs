using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace BelraLio.CMD
{
    /// <summary>
    /// Runs actions posted from any thread on Unity's main thread, in posting order, from the Update
    /// of a hidden persistent GameObject.
    /// </summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher _instance;
        static readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();

        /// <summary>
        /// Must first be called on the main thread, because it creates the GameObject.
        /// </summary>
        public static void EnsureCreated()
        {
            if (_instance) return;
            GameObject go = new GameObject(nameof(MainThreadDispatcher));
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<MainThreadDispatcher>();
        }

        public static void Enqueue(Action action)
        {
            actions.Enqueue(action);
        }

        void Update()
        {
            while (actions.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}
