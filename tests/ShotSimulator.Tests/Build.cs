using System.Reflection;
using InfraredManager;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.Tests
{
    // The state a game scene finds when it is opened from Home with a gun aimed by the infrared camera:
    // the devices' holder (AimHandler, ShootCheck), the camera helper, the sounds and the language table.
    public sealed class GameEnv : IDisposable
    {
        readonly Engine engine = new Engine();
        readonly GameObject devices = new GameObject("Devices");

        // The exceptions and errors the game logged (the engine catches what its callbacks throw).
        public readonly List<string> Errors = new List<string>();

        public GameEnv()
        {
            Application.logMessageReceived += Log;
            UnityEngine.Object.DontDestroyOnLoad(devices);
            devices.AddComponent<AimHandler>();
            devices.AddComponent<ShootCheck>();
            AudioMgr.Init();
            TextAutoLanguage2.Init();
            LoginMgr.myUserInfo = new UserInfo();
            // Signed in, with the business socket closed (no server): the game's calls to it are dropped.
            new UserPlayer();
            GlobalData.MyDeviceMode = DeviceMode.Gun;
            // What an earlier test that opened Home left stays out (as in GameScenes.SignIn): its infrared panel, and
            // the aim handlers left on the process-wide helper (the panel's throws without a camera, ending the call).
            if (InfraredDemo._ins) UnityEngine.Object.DestroyImmediate(InfraredDemo._ins.gameObject);
            InfraredDemo._ins = null;
            InfraredDemo.infraredCameraHelper = InfraredCameraHelper.GetInstance();
            InfraredDemo.infraredCameraHelper.OnPositionUpdate = null;
            InfraredDemo.infraredCameraHelper.OnPositionUpdate2 = null;
        }

        // The infrared camera reports the aim spot at this screen point.
        public static void Aim(Vector2 screenPoint)
        {
            InfraredDemo.infraredCameraHelper.InvokeOnPositionUpdate(screenPoint, screenPoint);
        }

        public void AssertNoErrors()
        {
            Xunit.Assert.True(Errors.Count == 0, string.Join("\n---\n", Errors.Take(2)));
        }

        void Log(string text, string stack, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error) Errors.Add(text + "\n" + stack);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Log;
            engine.Dispose();
            UnityEngine.Object.DestroyImmediate(devices);
            GlobalData.MyDeviceMode = DeviceMode.BaShou505;
            InfraredDemo.infraredCameraHelper = null;
            UserPlayer.ins = null;
        }
    }

    // Scene building for the game tests: what a scene file would hold where the engine stand-in's own
    // field fill is not enough (children a component finds by name, references set in the editor).
    public static class Build
    {
        public static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            var go = parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            foreach (var c in components) go.AddComponent(c);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // A Text with the TextAutoLanguage2 that fills it from the language table's key.
        public static Text Label(GameObject parent, string name, string key)
        {
            var go = Child(parent, name);
            Set(go.AddComponent<TextAutoLanguage2>(), "textKey", key);
            return go.AddComponent<Text>();
        }

        public static object Get(object owner, string field) => owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

        public static void Set(object owner, string field, object value)
        {
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
        }
    }
}
