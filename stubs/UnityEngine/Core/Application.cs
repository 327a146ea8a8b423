// Stand-in for the Unity engine's Application (UnityEngine): a Windows player (platform WindowsPlayer) whose
// folders and identity come from EngineHost; Quit asks the host to stop, OpenURL prints the address.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static bool isEditor { get { return false; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.AssetsFolder, "StreamingAssets"); } }
        public static string version { get { return EngineHost.Version; } }
        public static string productName { get { return EngineHost.ProductName; } }
        public static string identifier { get { return EngineHost.Identifier; } }
        public static int targetFrameRate { get; set; } = -1;

        // A desktop player asks no permission for the camera or microphone.
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }

        public static void Quit() { EngineHost.QuitRequested = true; }

        public static void OpenURL(string url) { System.Console.WriteLine("[OpenURL] " + url); }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
