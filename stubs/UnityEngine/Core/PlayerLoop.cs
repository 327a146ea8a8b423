// Stand-in for the Unity engine's player loop (UnityEngine, internal): runs one frame as Unity orders it
// (pending loads, Start, FixedUpdate, Invoke timers, Update, coroutines, navigation agents, animators, LateUpdate,
// end-of-frame coroutines, due Destroy calls) and drives the life cycle of MonoBehaviours: Awake, OnEnable, OnDisable
// and OnDestroy as objects are created, activated, deactivated and destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
        }

        // While > 0 (a scene, prefab or clone is being built), new components wait for Wake to start their life cycle.
        internal static int s_Building;

        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static void RunFrame(float step)
        {
            Time.Advance(step);
            Input.BeginFrame();
            AsyncOperation.PollAll();
            SceneManagement.SceneManager.LoadPending();
            foreach (MonoBehaviour mb in MonoBehaviour.s_All.ToArray())
            {
                if (mb.m_OnEnableCalled && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    SendLifeCycle(mb, "Start");
                }
            }
            float fixedStep = Time.fixedDeltaTime;
            while (fixedStep > 0f && Time.s_FixedTime + fixedStep <= Time.s_Time)
            {
                Time.s_FixedTime += fixedStep;
                Time.s_InFixedUpdate = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Step();
                }
                finally
                {
                    Time.s_InFixedUpdate = false;
                }
            }
            RunInvokes();
            Broadcast("Update");
            ResumeCoroutines(false);
            AI.NavMeshAgent.Tick(Time.deltaTime);
            Animator.Tick(Time.deltaTime);
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            // Due Destroy calls run after the end-of-frame coroutines, so those coroutines still
            // see the object alive. Unity destroys objects before rendering, ahead of
            // WaitForEndOfFrame.
            DestroyDue();
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.s_All.ToArray())
            {
                if (!mb.m_Started || !mb.m_OnEnableCalled || mb.m_Destroyed) continue;
                MethodInfo method = FindMessage(mb.GetType(), message, null);
                if (method != null) Invoke(mb, method, null);
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.s_All.ToArray())
            {
                if (mb.m_Coroutines.Count == 0) continue;
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                {
                    if (c.Ready(endOfFrame)) c.Step();
                }
            }
        }

        // Runs Awake and OnEnable, or OnDisable, for the MonoBehaviours under go whose state changed.
        internal static void Sync(GameObject go)
        {
            if (s_Building > 0 || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject != go) continue;
                if (go.activeInHierarchy && !mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    SendLifeCycle(mb, "Awake");
                }
                bool enable = go.activeInHierarchy && mb.m_Enabled && !mb.m_Destroyed;
                if (enable && !mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = true;
                    SendLifeCycle(mb, "OnEnable");
                }
                else if (!enable && mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    SendLifeCycle(mb, "OnDisable");
                }
                if (!go.activeInHierarchy) mb.StopAllCoroutines();
            }
            if (go.m_Destroyed) return;
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Sync(child.gameObject);
        }

        // Starts the life cycle of a hierarchy built while s_Building was raised.
        internal static void Wake(GameObject root)
        {
            if (s_Building == 0) Sync(root);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        static void DestroyDue()
        {
            foreach (KeyValuePair<Object, double> pending in s_PendingDestroy.ToArray())
            {
                if (pending.Value > Time.s_Time) continue;
                s_PendingDestroy.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                Disable(go);
                DestroyTree(go);
                go.m_Transform.AttachTo(null);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject?.m_Components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject so)
                {
                    SendLifeCycle(so, "OnDisable");
                    SendLifeCycle(so, "OnDestroy");
                    ScriptableObject.s_All.Remove(so);
                }
                obj.m_Destroyed = true;
            }
        }

        static void Disable(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    SendLifeCycle(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Disable(child.gameObject);
        }

        // The Transform goes last, as in Unity: an OnDestroy still finds its object in the hierarchy, and may take a child out.
        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            DestroyComponent(go.m_Transform);
            go.m_Destroyed = true;
            GameObject.s_All.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    SendLifeCycle(mb, "OnDisable");
                }
                if (mb.m_Awoken) SendLifeCycle(mb, "OnDestroy");
                mb.StopAllCoroutines();
                s_Invokes.RemoveAll(e => e.Target == (object)mb);
                MonoBehaviour.s_All.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour target, string methodName, float time)
        {
            s_Invokes.Add(new InvokeEntry { Target = target, Method = methodName, Due = Time.s_Time + time });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (entry.Due > Time.s_Time || !s_Invokes.Remove(entry)) continue;
                if (entry.Target.m_Destroyed) continue;
                MethodInfo method = FindMessage(entry.Target.GetType(), entry.Method, null);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Target.GetType().Name + "." + entry.Method + " couldn't be called.");
                    continue;
                }
                Invoke(entry.Target, method, null);
            }
        }

        // The method of that name declared on the type or a base type, public or not, taking no argument or
        // one argument that accepts value.
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            if (value == null && s_Messages.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && (found == null || value == null)) found = m;
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) && (found == null || value != null)) found = m;
                }
            }
            if (value == null) s_Messages[key] = found;
            return found;
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                if (args == null && method.GetParameters().Length == 1) args = new object[] { null };
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Calls a life-cycle message if the object's class has it; a Start that returns IEnumerator runs as a coroutine.
        internal static void SendLifeCycle(object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message, null);
            if (method == null || method.GetParameters().Length != 0) return;
            object result = Invoke(target, method, null);
            // Any message whose method returns IEnumerator is started as a coroutine here, Awake
            // included. Unity reports an Awake that is a coroutine as a script error and does not
            // run it as one.
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }
    }
}
