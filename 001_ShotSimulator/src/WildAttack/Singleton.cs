/*
 * Gives each derived type one lazily created instance and records each instance created in
 * SingletonManager. SingletonManager.Clear drops them all, after which the next GetInstance builds
 * a fresh one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    public class Singleton<T> : ISingletonExpand where T : Singleton<T>, new()
    {
        private static T instance;

        public static T GetInstance()
        {
            if (instance is null)
            {
                instance = new T();
                // Registering here is what lets SingletonManager.Clear reset this type later.
                SingletonManager.singletons.Add(instance);
            }
            return instance;
        }

        public void ClearSingleton()
        {
            // The static field is cleared only while it still points at this object, so a stale
            // instance cannot wipe its successor.
            if (instance == this)
            {
                instance = null;
            }
        }
    }


    public class SingletonManager
    {
        public static HashSet<ISingletonExpand> singletons = new HashSet<ISingletonExpand>();

        public static void Clear()
        {
            foreach (var singleton in singletons)
            {
                singleton.ClearSingleton();
            }
            // Emptying the set after the loop lets instances created afterwards register again.
            singletons.Clear();
        }
    }
}
