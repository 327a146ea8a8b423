// Stand-in for the Unity engine's ScriptableObject (UnityEngine): a data object made by CreateInstance, which
// receives Awake and OnEnable when made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_All = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            s_All.Add(so);
            PlayerLoop.SendLifeCycle(so, "Awake");
            PlayerLoop.SendLifeCycle(so, "OnEnable");
            return so;
        }
    }
}
