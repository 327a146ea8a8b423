// Stand-in for the Unity engine's Object (UnityEngine): base of every engine object, with names, instance ids,
// Instantiate (clones a hierarchy and remaps the references inside it), Destroy, DontDestroyOnLoad and
// FindObjectOfType(s). `==` and `bool` treat a destroyed object as null, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;

        internal readonly int m_InstanceID;
        internal bool m_Destroyed;
        string m_Name = "";

        public Object()
        {
            m_InstanceID = ++s_NextInstanceID;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        public HideFlags hideFlags { get; set; }

        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return m_InstanceID; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // Destroy takes effect at the end of the frame (or t seconds later), DestroyImmediate at once.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so an asset is destroyed like any other object. Unity
        /// refuses to destroy an asset unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_SceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T FindAnyObjectByType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindAll(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in FindAll(typeof(T))) found.Add((T)o);
            return found.ToArray();
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            if (sortMode == FindObjectsSortMode.InstanceID) Array.Sort(found, (a, b) => a.m_InstanceID.CompareTo(b.m_InstanceID));
            return found;
        }

        // Live objects only: prefab assets and the components of inactive objects stay out.
        static IEnumerable<Object> FindAll(Type type)
        {
            // Asking for Object itself takes the second branch and finds only ScriptableObjects.
            // Unity also returns the GameObjects and components of the loaded scenes.
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                foreach (GameObject go in GameObject.s_All.ToArray())
                {
                    if (go.m_Destroyed || go.IsAsset || !go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go))
                    {
                        yield return go;
                        continue;
                    }
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                    }
                }
            }
            else
            {
                foreach (ScriptableObject so in ScriptableObject.s_All.ToArray())
                {
                    if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
                }
            }
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, Tuple.Create(position, rotation)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, Tuple.Create(position, rotation)); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopySerializedFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone;
            PlayerLoop.s_Building++;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopySerializedFields(pair.Key, pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
                if (pose != null)
                {
                    clone.transform.position = pose.Item1;
                    clone.transform.rotation = pose.Item2;
                }
            }
            finally
            {
                PlayerLoop.s_Building--;
            }
            PlayerLoop.Wake(clone);
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            map[source] = go;
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            source.transform.CopyTo(go.transform);
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                // A component that an earlier [RequireComponent] already added is taken over.
                Component copy = go.m_Components.Find(x => x.GetType() == c.GetType() && !map.ContainsValue(x)) ?? go.AddComponentInternal(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.AttachTo(go.transform);
            }
            return go;
        }

        // Copies the fields Unity serializes (public or [SerializeField], not [NonSerialized]),
        // pointing references into the source hierarchy at their copies.
        internal static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                if (!IsCopied(field.FieldType)) continue;
                field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
            }
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        static bool IsCopied(Type type)
        {
            // Every value type counts as copied, so a field whose struct lacks [Serializable] is
            // carried into the clone. Unity's Instantiate does not copy such a field, because its
            // serializer skips it.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type) || type.IsArray) return true;
            // Any List<T> or array is copied, including one whose items are themselves lists or
            // arrays. Unity's serializer does not handle such nested collections, so Unity leaves
            // them out of the clone.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return true;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth >= 10 || !IsCopied(type)) return value;
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopySerializedFields(value, instance, map, depth + 1);
            if (value is Events.UnityEventBase unityEvent) unityEvent.CopyPersistentTo((Events.UnityEventBase)instance, map);
            return instance;
        }
    }
}
