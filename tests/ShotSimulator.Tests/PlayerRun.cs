using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ShotSimulator.Tests
{
    // The Player as a user starts it: a new run of the engine with no simulated device in range, the Player's scenes and
    // prefabs (Player/Scenes*.cs), scene Entry, then commands typed as into the Player (Player.Program.Run). Errors
    // holds what the game logged as an error or an exception. `using var run = new PlayerRun();` runs with no infrared
    // camera (Home then logs that it found none, an error AssertNoErrors expects); `new PlayerRun(folder)` runs with a
    // camera playing the pictures of that folder (UNITY_WEBCAM_FOLDER).
    public sealed class PlayerRun : IDisposable
    {
        readonly Engine engine = new Engine();

        public readonly List<string> Errors = new List<string>();

        readonly string camera;

        public PlayerRun(string camera = null)
        {
            this.camera = camera;
            Environment.SetEnvironmentVariable("UNITY_WEBCAM_FOLDER", camera);
            BleApi.Reset();
            ClearStatics();
            Application.logMessageReceived += Log;
            Scenes.Register();
            EngineHost.Start("Entry", typeof(Entry).Assembly);
        }

        public static string Scene => SceneManager.GetActiveScene().name;

        // Each command as the Player runs it; each must be done (its object found and taking it).
        public void Type(params string[] commands)
        {
            foreach (string command in commands) Assert.True(Player.Program.Run(command), command);
        }

        // Frames until done holds, with a little real time for the server's answers and the devices; fails after the
        // seconds given (20 by default).
        public void Until(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < end)
            {
                EngineHost.RunFrame();
                Thread.Sleep(2);
            }
            Assert.True(done());
        }

        // A user that the stand-in server knows, logged in through Login's form: the run is on Home, its session authed.
        public void SignIn(string user, string password = "secret1")
        {
            AccountTests.Request(cb => VelnoVel.Singleton<LoginController>.Instance.Register(user, password, cb));
            Until(() => Scene == "Login" && Player.Program.Find("inputUsername"));
            Type("type inputUsername " + user, "type inputPassword " + password, "click Login");
            Until(() => Scene == "Home" && UserPlayer.ins != null && UserPlayer.ins.hasGetUserInfo && UserPlayer.ins.loginAuthed);
        }

        public void AssertNoErrors()
        {
            List<string> errors = Errors.Where(e => camera != null || !e.StartsWith(NoCamera)).ToList();
            Assert.True(errors.Count == 0, string.Join("\n---\n", errors.Take(2)));
        }

        const string NoCamera = "开启失败，没找到可用的摄像头";

        void Log(string text, string stack, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error) Errors.Add(text + "\n" + stack);
        }

        // Quits the Player and starts it again on the same saved data (PlayerPrefs, the kept login, the camera).
        public void Restart()
        {
            ClearStatics();
            EngineHost.Reset();
            EngineHost.Start("Entry", typeof(Entry).Assembly);
        }

        // The game's static state as a new process has it (an earlier test may have left some).
        static void ClearStatics()
        {
            if (UserPlayer.ins != null && UserPlayer.ins.channel != null) UserPlayer.ins.Close();
            UserPlayer.ins = null;
            CommonConfig.businessServerWsURL = null;
            InfraredManager.InfraredCameraHelper.GetInstance().Dispose();
            InfraredDemo.infraredCameraHelper = null;
            ScreenLocate.quadUnityVectorList = new List<Vector2>();
            GlobalData.MyDeviceMode = DeviceMode.BaShou505;
            typeof(PropMgr).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, System.Type.EmptyTypes).Invoke(PropMgr.ins, null);
            typeof(UserSettings).GetField("_ins", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Log;
            ClearStatics();
            engine.Dispose();
        }
    }
}
