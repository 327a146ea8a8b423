// Stand-in for the Unity engine's Scene (UnityEngine.SceneManagement): a handle to a loaded scene, with its name,
// build index and root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Unlike Unity's Scene, this struct has no path, buildIndex, isLoaded or rootCount member.
    /// </summary>
    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { return SceneManager.NameOf(m_Handle); } }

        public bool IsValid() { return name != null; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in GameObject.s_All)
            {
                if (!go.m_Destroyed && !go.m_IsPrefab && go.m_SceneHandle == m_Handle && go.transform.parent == null) roots.Add(go);
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }
}
