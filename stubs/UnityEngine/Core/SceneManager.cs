// Stand-in for the Unity engine's SceneManager (UnityEngine.SceneManagement): loads the scenes that the start
// registered with EngineHost.RegisterScene. A Single load destroys every object that is not DontDestroyOnLoad,
// builds the new scene's roots, fills their serialized references, runs Awake/OnEnable, then raises
// sceneLoaded; Start follows at the next frame. LoadScene takes effect at the next frame, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;

        static int s_NextHandle = 1;
        static int s_ActiveHandle;
        static int s_BuildingHandle;
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string> { { DontDestroyOnLoadHandle, "DontDestroyOnLoad" } };
        static readonly List<int> s_Loaded = new List<int>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> s_Pending = new List<KeyValuePair<string, LoadSceneMode>>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static int ActiveHandle { get { return s_ActiveHandle; } }

        // The scene that a new root object joins: the one being built, else the active one.
        internal static int LoadingHandle { get { return s_BuildingHandle != 0 ? s_BuildingHandle : s_ActiveHandle; } }

        internal static string NameOf(int handle) { return s_Names.TryGetValue(handle, out string n) ? n : null; }

        public static Scene GetActiveScene() { return new Scene(s_ActiveHandle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new AsyncOperation(op =>
            {
                if (!op.allowSceneActivation)
                {
                    op.progress = 0.9f;
                    return false;
                }
                Load(sceneName, mode);
                return true;
            });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return new AsyncOperation(op =>
            {
                foreach (int handle in s_Loaded.ToArray())
                {
                    if (string.Equals(s_Names[handle], sceneName, StringComparison.OrdinalIgnoreCase)) Unload(handle);
                }
                return true;
            });
        }

        internal static void LoadPending()
        {
            while (s_Pending.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> next = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(next.Key, next.Value);
            }
        }

        internal static void Load(string sceneName, LoadSceneMode mode)
        {
            if (!EngineHost.TryGetScene(sceneName, out string registeredName, out Action builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (int loaded in s_Loaded.ToArray()) Unload(loaded);
            }
            int handle = s_NextHandle++;
            s_Names[handle] = registeredName;
            s_Loaded.Add(handle);
            if (mode == LoadSceneMode.Single || s_ActiveHandle == 0 || !s_Loaded.Contains(s_ActiveHandle)) s_ActiveHandle = handle;
            // The roots the build makes, also those it passes to DontDestroyOnLoad.
            HashSet<GameObject> before = new HashSet<GameObject>(GameObject.s_All);
            List<GameObject> roots = new List<GameObject>();
            s_BuildingHandle = handle;
            PlayerLoop.s_Building++;
            try
            {
                builder();
                foreach (GameObject go in GameObject.s_All)
                {
                    if (!before.Contains(go) && !go.m_Destroyed && !go.m_IsPrefab && go.transform.parent == null) roots.Add(go);
                }
                foreach (GameObject root in roots) SerializedReferences.Fill(root);
            }
            finally
            {
                PlayerLoop.s_Building--;
                s_BuildingHandle = 0;
            }
            foreach (GameObject root in roots) PlayerLoop.Wake(root);
            Raise(() => sceneLoaded?.Invoke(new Scene(handle), mode));
        }

        // A new run: what is loaded or waiting to load goes, and an empty, untitled scene (named "", as Unity's editor has
        // before a scene is opened) is the active one, which the objects made before the first load join.
        internal static void Reset()
        {
            s_Pending.Clear();
            foreach (int loaded in s_Loaded.ToArray()) Unload(loaded);
            s_ActiveHandle = s_NextHandle++;
            s_Names[s_ActiveHandle] = "";
            s_Loaded.Add(s_ActiveHandle);
        }

        static void Unload(int handle)
        {
            foreach (GameObject root in new Scene(handle).GetRootGameObjects()) PlayerLoop.DestroyNow(root);
            s_Loaded.Remove(handle);
            Raise(() => sceneUnloaded?.Invoke(new Scene(handle)));
        }

        static void Raise(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
