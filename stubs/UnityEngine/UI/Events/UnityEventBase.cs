// Stand-in for Unity's UnityEventBase (UnityEngine.Events): a list of listeners that Invoke calls in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // The listeners as they stand when Invoke starts: one added or removed meanwhile counts from the next Invoke.
        protected Delegate[] Calls()
        {
            return listeners.ToArray();
        }
    }
}
