// Stand-in for the host that runs a Unity player (UnityEngine): the static API through which the start
// (Player/) and the tests drive the engine stand-in.
//   Folders:  AssetsFolder (holds Resources/ and StreamingAssets/; default ./Assets),
//             PersistentDataPath (Application.persistentDataPath; default from the environment variable
//             UNITY_PERSISTENT_DATA_PATH, else ./PersistentData).
//   Player:   Version, ProductName, Identifier (Application.version/productName/identifier),
//             ScreenWidth/ScreenHeight/ScreenDpi (Screen.width/height/dpi), FrameStep (seconds per frame, 1/60 by default).
//   Scenes:   RegisterScene(name, build) registers a scene: build creates its root objects and components.
//             Start(firstScene, assemblies) calls the [RuntimeInitializeOnLoadMethod] methods of those
//             assemblies around loading the first scene. RegisterPrefab(name, build) says what the prefab of that
//             name (the last segment of a Resources path), or of that whole path, carries: build adds its components. LoadScene(name) loads a scene at once.
//             SceneManager.GetActiveScene().GetRootGameObjects() lists what is loaded.
//   Frames:   RunFrame() runs one frame, RunFrames(n) runs n; QuitRequested turns true on Application.Quit.
//             Reset() starts a new run, as after a quit and a new start of the player, in an empty, untitled scene.
//   Input:    for the next frame: KeyDown/KeyUp/PressKey(KeyCode), MousePosition, MouseDown/MouseUp/Click(button),
//             ClickObject(go), TypeText(go, text) and DragObject(go, delta) click, type into or drag a UI object at once.
//             SetAxis(name, value), SetTouch(fingerId, position) (a touch begins or moves), EndTouch(fingerId). UnityEngine.Random.InitState(seed) makes random numbers repeatable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();

        public static string AssetsFolder { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        public static string PersistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");

        public static string Version { get; set; } = "1.0";
        public static string ProductName { get; set; } = "ShotSimulator";
        public static string Identifier { get; set; } = "com.shotsimulator.player";
        public static int ScreenWidth { get; set; } = 1920;
        public static int ScreenHeight { get; set; } = 1080;
        public static float ScreenDpi { get; set; } = 96f;
        public static float FrameStep { get; set; } = 1f / 60f;
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes.RemoveAll(s => s.Key == name);
            s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();

        public static void RegisterPrefab(string name, Action<GameObject> build) { s_Prefabs[name] = build; }

        internal static bool TryGetScene(string name, out string registeredName, out Action build)
        {
            foreach (KeyValuePair<string, Action> scene in s_Scenes)
            {
                if (string.Equals(scene.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    registeredName = scene.Key;
                    build = scene.Value;
                    return true;
                }
            }
            registeredName = null;
            build = null;
            return false;
        }

        public static void Start(string firstScene, params Assembly[] scriptAssemblies)
        {
            List<MethodInfo> methods = scriptAssemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)).ToList();
            RunInitializers(methods, t => t != RuntimeInitializeLoadType.AfterSceneLoad);
            LoadScene(firstScene);
            RunInitializers(methods, t => t == RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RunInitializers(List<MethodInfo> methods, Func<RuntimeInitializeLoadType, bool> when)
        {
            foreach (MethodInfo m in methods)
            {
                if (when(m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType)) PlayerLoop.Invoke(null, m, null);
            }
        }

        public static void LoadScene(string name) { SceneManager.Load(name, LoadSceneMode.Single); }

        public static void RunFrame() { PlayerLoop.RunFrame(FrameStep); }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) RunFrame();
        }

        // Every object goes, DontDestroyOnLoad, hidden and prefab ones too, with their coroutines and timers; the loaded
        // assets load anew, no key is held, gravity is the project's again, QuitRequested is false again, and an empty,
        // untitled scene is the active one.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.transform.parent == null) Object.DestroyImmediate(go);
            }
            SceneManager.Reset();
            Resources.s_Loaded.Clear();
            Input.Reset();
            Physics.gravity = Physics.DefaultGravity;
            QuitRequested = false;
        }

        public static void KeyDown(KeyCode key) { Input.s_PendingDown.Add(key); }
        public static void KeyUp(KeyCode key) { Input.s_PendingUp.Add(key); }

        // Down in the next frame, up in the frame after.
        public static void PressKey(KeyCode key)
        {
            Input.s_PendingDown.Add(key);
            Input.s_Taps.Add(key);
        }

        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }
        public static void MouseDown(int button) { KeyDown(KeyCode.Mouse0 + button); }
        public static void MouseUp(int button) { KeyUp(KeyCode.Mouse0 + button); }
        public static void Click(int button) { PressKey(KeyCode.Mouse0 + button); }
        public static void SetAxis(string axisName, float value) { Input.s_Axes[axisName] = value; }
        public static bool ClickObject(GameObject go) { return EventSystems.UIHost.Click(go); }
        public static bool TypeText(GameObject go, string text) { return EventSystems.UIHost.Type(go, text); }
        public static bool DragObject(GameObject go, Vector2 delta) { return EventSystems.UIHost.Drag(go, delta); }
        public static void SetTouch(int fingerId, Vector2 position) { Input.s_PendingTouches[fingerId] = position; }
        public static void EndTouch(int fingerId) { Input.s_PendingTouches[fingerId] = null; }
    }
}
