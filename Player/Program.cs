// The start: plays the host's part of a Unity player and no more. It sets the engine stand-in's folders from
// settings, points the game's server URLs at 127.0.0.1, registers the scenes and prefabs (Scenes.cs), calls the
// [RuntimeInitializeOnLoadMethod] methods around loading scene Entry, and runs frames. Between frames it reads
// typed commands on standard input, one a line (the end of the input quits):
//   frames N              run N frames, 1/60 s of real time each (an empty line runs one)
//   click <object>        click a UI object: its name, or a path of names (LoginView/Login); "#N" after it takes the
//                         Nth of several (m_ItemButton#2, the second drill of the list)
//   type <object> <text>  type the text into an input field
//   key <KeyCode>         press a key (down for a frame, then up)
//   drag <object> <dx> <dy>  drag a UI object by that many pixels (press, move, release)
//   mouse <x> <y>         move the pointer to that screen point (Input.mousePosition)
//   set <object> <value>  set a Slider's, Dropdown's or Toggle's value (true/false), firing its change event
//   save <object> <file>  write the picture that an Image or RawImage shows to a PNG file
//   device <id> <name>    put a simulated BLE device in range (a bow or gun the game can connect)
//   ble [<id>] <hex bytes>  that simulated device sends the packet (without an id, each one put in range does)
//   scene <name>          load a scene, as the editor plays an open scene (GameDouble and WildAttackDouble, which
//                         no code loads)
//   where <object>        print the screen point where the object is seen (to aim the gun's infrared spot at it)
//   show                  print the active objects with their texts, values and pictures (and a shader's vectors: the
//                         puzzle's gap)
//   quit
// Commands other than frames, show and quit run one frame after them. Debug.Log goes to standard output, the
// stack traces of exceptions to standard error.
// Settings (environment variables): UNITY_ASSETS_FOLDER (default <repo>/Assets), UNITY_PERSISTENT_DATA_PATH
// (default <repo>/PersistentData), GAME_SERVER_URL (default http://127.0.0.1:11432, where stubs/GameServer
// listens unless told otherwise; with no server there, the game simply fails to reach it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        static readonly List<string> s_Devices = new List<string>();

        public static void Main()
        {
            string repo = Path.GetDirectoryName(Path.GetDirectoryName(SourceFile()));
            EngineHost.AssetsFolder = Environment.GetEnvironmentVariable("UNITY_ASSETS_FOLDER") ?? Path.Combine(repo, "Assets");
            EngineHost.PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(repo, "PersistentData");
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null) Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:11432");
            Application.logMessageReceived += (c, stack, t) => { if (t == LogType.Exception) Console.Error.WriteLine(stack); };
            Scenes.Register();
            EngineHost.Start("Entry", typeof(Entry).Assembly);
            Frames(1);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                try
                {
                    if (line.Trim() == "quit") break;
                    Run(line.Trim());
                }
                catch (Exception e)
                {
                    // A bad command, or a handler that throws on a click, is logged, as Unity's event system does.
                    Debug.LogException(e);
                }
            }
        }

        static string SourceFile([CallerFilePath] string file = "") { return file; }

        // One typed command (the tests type theirs here too); false when it failed: no such active object, nothing on it
        // that takes the command, or no device that sends.
        public static bool Run(string line)
        {
            bool done = true;
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string arg = words.Length > 1 ? words[1] : "";
            switch (words.Length == 0 ? "frames" : words[0])
            {
                case "frames":
                    Frames(arg.Length == 0 ? 1 : int.Parse(arg));
                    return true;
                case "show":
                    Show();
                    return true;
                case "click":
                    done = Say(Find(arg) is GameObject target && EngineHost.ClickObject(target), line);
                    break;
                case "type":
                    string[] parts = arg.Split(' ', 2);
                    done = Say(Find(parts[0]) is GameObject field && EngineHost.TypeText(field, parts.Length > 1 ? parts[1] : ""), line);
                    break;
                case "key":
                    EngineHost.PressKey(Enum.Parse<KeyCode>(arg, true));
                    break;
                case "drag":
                    string[] drag = arg.Split(' ');
                    done = Say(Find(drag[0]) is GameObject handle && EngineHost.DragObject(handle, new Vector2(float.Parse(drag[1]), float.Parse(drag[2]))), line);
                    break;
                case "mouse":
                    string[] point = arg.Split(' ');
                    EngineHost.MousePosition = new Vector3(float.Parse(point[0]), float.Parse(point[1]));
                    break;
                case "set":
                    string[] set = arg.Split(' ', 2);
                    done = Say(Find(set[0]) is GameObject control && Set(control, set[1]), line);
                    break;
                case "save":
                    string[] save = arg.Split(' ', 2);
                    done = Say(Find(save[0]) is GameObject picture && Save(picture, save[1]), line);
                    break;
                case "where":
                    done = Say(Find(arg) is GameObject seen && Where(seen), line);
                    break;
                case "scene":
                    SceneManager.LoadScene(arg);
                    break;
                case "device":
                    string[] device = arg.Split(' ', 2);
                    BleApi.AddDevice(device[0], device.Length > 1 ? device[1] : device[0]);
                    s_Devices.Add(device[0]);
                    break;
                case "ble":
                    string[] ble = arg.Split(' ', 2);
                    bool one = ble.Length > 1 && s_Devices.Contains(ble[0]);
                    byte[] packet = Convert.FromHexString((one ? ble[1] : arg).Replace(" ", ""));
                    done = Say((one ? new List<string> { ble[0] } : s_Devices).Count(id => BleApi.Notify(id, packet)) > 0, line);
                    break;
                default:
                    Console.WriteLine("> unknown command: " + line);
                    return false;
            }
            Frames(1);
            return done;
        }

        // Frames at the pace of a player, one each FrameStep of real time, so the server and the devices have
        // the time they take.
        static void Frames(int count)
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
            {
                EngineHost.RunFrame();
                int wait = (int)((i + 1) * EngineHost.FrameStep * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
        }

        static bool Set(GameObject go, string value)
        {
            if (go.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value);
            else if (go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(value);
            else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
            else return false;
            return true;
        }

        static bool Save(GameObject go, string file)
        {
            Texture2D picture = go.GetComponent<RawImage>()?.texture as Texture2D ?? go.GetComponent<Image>()?.sprite?.texture;
            if (picture == null) return false;
            File.WriteAllBytes(file, picture.EncodeToPNG());
            return true;
        }

        static bool Say(bool done, string line)
        {
            Console.WriteLine((done ? "> done: " : "> failed: ") + line);
            return done;
        }

        // A UI object on an overlay canvas stands at its screen point; the others are seen through their canvas's or the main camera.
        static bool Where(GameObject seen)
        {
            Canvas canvas = seen.GetComponentInParent<Canvas>();
            Camera camera = canvas != null ? (canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera) : Camera.main;
            if (canvas == null && camera == null) return false;
            Vector2 point = RectTransformUtility.WorldToScreenPoint(camera, seen.transform.position);
            Console.WriteLine($"> {seen.name} at {point.x:0} {point.y:0}");
            return true;
        }

        // An active object by name, or by a path of names from a root or from any object on the way down; "#N" after it
        // takes the Nth of those, in the order they were made (a list's items in the list's order).
        public static GameObject Find(string path)
        {
            Match nth = Regex.Match(path, @"^(.+)#(\d+)$");
            string[] names = (nth.Success ? nth.Groups[1].Value : path).Split('/', 2);
            Transform found = UnityEngine.Object.FindObjectsOfType<Transform>()
                .Select(t => t.name != names[0] ? null : names.Length == 1 ? t : t.Find(names[1])).Where(t => t != null && t.gameObject.activeInHierarchy)
                .ElementAtOrDefault(nth.Success ? int.Parse(nth.Groups[2].Value) - 1 : 0);
            return found == null ? null : found.gameObject;
        }

        // The active objects of every loaded scene, DontDestroyOnLoad ones too, as an indented tree.
        static void Show()
        {
            Console.WriteLine("> scene " + SceneManager.GetActiveScene().name);
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.hideFlags == HideFlags.None))
            {
                Show(root, 1);
            }
        }

        static void Show(Transform t, int depth)
        {
            Console.WriteLine(new string(' ', 2 * depth) + t.name + Values(t.gameObject));
            for (int i = 0; i < t.childCount; i++)
            {
                if (t.GetChild(i).gameObject.activeSelf) Show(t.GetChild(i), depth + 1);
            }
        }

        static string Values(GameObject go)
        {
            string s = "";
            if (go.GetComponent<Image>() is Image image && image.sprite != null) s += " [image " + image.sprite.name + "]";
            if (go.GetComponent<Text>() is Text text) s += " \"" + text.text + "\"";
            if (go.GetComponent<TMP_Text>() is TMP_Text tmp) s += " \"" + tmp.text + "\"";
            if (go.GetComponent<InputField>() is InputField input) s += " [input \"" + input.text + "\"]";
            if (go.GetComponent<TMP_InputField>() is TMP_InputField tmpInput) s += " [input \"" + tmpInput.text + "\"]";
            if (go.GetComponent<Toggle>() is Toggle toggle) s += " [toggle " + (toggle.isOn ? "on" : "off") + "]";
            if (go.GetComponent<Slider>() is Slider slider) s += " [slider " + slider.value + "]";
            if (go.GetComponent<Dropdown>() is Dropdown dropdown) s += " [dropdown " + dropdown.value + "]";
            if (go.GetComponent<Button>() is Button button) s += button.interactable ? " [button]" : " [button, off]";
            // What a shader draws, which the stand-in doesn't run, shows as the vectors it is given (the puzzle's gap and piece).
            if (go.GetComponent<Graphic>() is Graphic graphic && graphic.material.GetPropertyNames(MaterialPropertyType.Vector) is string[] vectors && vectors.Length > 0)
            {
                s += " [" + graphic.material.shader.name + string.Concat(vectors.Select(v => " " + v + " " + graphic.material.GetVector(v))) + "]";
            }
            return s;
        }
    }
}
