using System.Collections;
using UnityEngine;

namespace VelnoVel
{
    /// <summary>
    /// Runs coroutines for plain classes on a hidden host object that survives scene loads.
    /// </summary>
    public static class CoroutineStarter
    {
        private class Host : MonoBehaviour
        {
        }

        private static Host _host;

        public static Coroutine Start(IEnumerator routine)
        {
            if (!_host)
            {
                GameObject go = new GameObject(nameof(CoroutineStarter));
                go.hideFlags = HideFlags.HideInHierarchy;
                Object.DontDestroyOnLoad(go);
                _host = go.AddComponent<Host>();
            }
            return _host.StartCoroutine(routine);
        }
    }
}
