// Stand-in for Unity's UnityEventBase (UnityEngine.Events): a list of listeners that Invoke calls in the order they were added.
// A listener added while the host builds a scene or a prefab stands for a call set in the editor (a persistent call):
// RemoveAllListeners keeps it, and Instantiate copies it, aimed at the copy's own objects where it pointed into the original.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();
        private readonly List<Delegate> persistent = new List<Delegate>();

        protected void Add(Delegate call)
        {
            if (call != null)
            {
                listeners.Add(call);
                if (PlayerLoop.s_Building > 0)
                {
                    persistent.Add(call);
                }
            }
        }

        public void RemoveAllListeners()
        {
            listeners.RemoveAll(call => !persistent.Contains(call));
        }

        // The listeners as they stand when Invoke starts: one added or removed meanwhile counts from the next Invoke.
        protected Delegate[] Calls()
        {
            return listeners.ToArray();
        }

        // The persistent calls into a copy of this event; a call's target, or an object that a lambda captured, that the
        // map copies is replaced by its copy.
        internal void CopyPersistentTo(UnityEventBase copy, Dictionary<Object, Object> map)
        {
            foreach (Delegate call in persistent)
            {
                object target = Remap(call.Target, map, 0);
                Delegate remapped = target == call.Target ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method);
                copy.listeners.Add(remapped);
                copy.persistent.Add(remapped);
            }
        }

        // A lambda's captures (and the captures of the scopes around it, and the targets of the delegates it captured) are
        // copied with their objects remapped.
        private static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : value;
            }
            if (value is Delegate call && call.Target != null && depth <= 4)
            {
                object target = Remap(call.Target, map, depth + 1);
                return target == call.Target ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method);
            }
            if (value == null || depth > 4 || !value.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                return value;
            }
            object closure = value.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            foreach (FieldInfo field in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                field.SetValue(closure, Remap(field.GetValue(closure), map, depth + 1));
            }
            return closure;
        }
    }
}
