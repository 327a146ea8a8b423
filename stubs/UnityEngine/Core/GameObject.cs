// Stand-in for the Unity engine's GameObject (UnityEngine): a named object holding a Transform and components,
// with active state, tag, layer, component look-ups, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;
        internal int m_SceneHandle;
        string m_Name;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object", false)
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            m_Name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_SceneHandle = SceneManagement.SceneManager.LoadingHandle;
            s_All.Add(this);
        }

        internal override string GetName() { return m_Name; }
        internal override void SetName(string value) { m_Name = value; }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted here, where Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any int is stored here, while Unity refuses a layer outside 0 to 31 and logs an error.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        internal GameObject Root { get { return m_Transform.root.gameObject; } }

        // A prefab loaded from Resources and everything under it is an asset: it never lives in a scene.
        internal bool IsAsset { get { return Root.m_IsPrefab; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) return false;
                Transform parent = m_Transform.parent;
                return parent == null ? !m_IsPrefab : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            PlayerLoop.Sync(this);
        }

        // A path ("Monster/Arm/Hand") starts at an object of that name anywhere, or at a root when it starts with '/'.
        public static GameObject Find(string name)
        {
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in s_All.ToArray())
                {
                    if (go.m_Destroyed || go.IsAsset || (name[0] == '/' && go.m_Transform.parent != null) || go.m_Name != rootName) continue;
                    Transform found = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in s_All.ToArray())
            {
                if (go.m_Name == name && !go.IsAsset && go.activeInHierarchy) return go;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentInternal(componentType);
            PlayerLoop.Sync(this);
            return c;
        }

        // Adds the component and the ones its [RequireComponent] names, without running its life cycle.
        internal Component AddComponentInternal(Type componentType)
        {
            // As in Unity, a RectTransform takes the place of the Transform rather than joining it.
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) m_Transform.BecomeRectTransform();
                return m_Transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed == null) continue;
                    if (needed == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.BecomeRectTransform();
                    else if (GetComponent(needed) == null) AddComponentInternal(needed);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) MonoBehaviour.s_All.Add(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        // Depth first from this object, which is searched even when inactive, through the children that are active
        // themselves (all of them with includeInactive).
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!includeInactive && !child.gameObject.m_ActiveSelf) continue;
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            CollectInChildren(found);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in m_Components)
            {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in m_Transform.m_Children) child.gameObject.CollectInChildren(found);
        }

        // From this object up through its parents, active objects only.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        // Calls the method of that name (public or not) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // Messages go out here even when the object is inactive, while Unity does not send
            // messages to inactive objects.
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_Destroyed) continue;
                MethodInfo method = PlayerLoop.FindMessage(c.GetType(), methodName, value);
                if (method == null) continue;
                received = true;
                PlayerLoop.Invoke(mb, method, method.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
