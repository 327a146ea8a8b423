using System.Text;
using BelraLio;
using UnityEngine;
using VelnoVel;
using Xunit;
using Object = UnityEngine.Object;

namespace ShotSimulator.Tests;

// Aim devices (issue 5): a simulated bow or gun (the BleApi stand-in) linked through BluetoothAim, its packets
// read by AimHandler and ShootCheck; the second player's device through the ValsaNia SDK (ValsaNiaHelper).
// The device side lives as Home sets it up: BluetoothHolder (HomeView) and DeviceBatteryView (HomeMgr); a
// game scene adds the CameraToLook the aim turns.
public class DeviceTests : IClassFixture<GameServerFixture>, IDisposable
{
    static int s_Run;
    // Fresh device ids each test: the inbox handlers of earlier tests' links stay registered (as in the app,
    // whose links live as long as it runs) and forward their old device's packets.
    readonly string Bow = $"BluetoothLE#Bow{++s_Run}-60553266FD{s_Run:X2}", Gun = $"BluetoothLE#Gun{s_Run}-A1B2C3D4E5{s_Run:X2}";
    readonly Engine engine = new Engine();
    readonly List<string> errors = new List<string>();

    public DeviceTests(GameServerFixture server)
    {
        BleApi.Reset();
        LoginMgr.myUserInfo = new UserInfo();
        UserPlayer.ins = null;
        GlobalData.MyDeviceMode = DeviceMode.Archery;
        Application.logMessageReceived += OnLog;
        // A fresh launch: what earlier tests' Home or boot left alive goes first.
        Quit();
        AudioMgr.Init();
        BluetoothHolder.Init();
        new GameObject("DeviceBatteryView").AddComponent<DeviceBatteryView>();
        new GameObject("CameraToLook").AddComponent<CameraToLook>();
        EngineHost.RunFrame();
    }

    void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) errors.Add(message + "\n" + stack);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        UserPlayer.ins?.Close();
        CommonConfig.businessServerWsURL = null;
        GlobalData.MyDeviceMode = DeviceMode.Archery;
        Quit();
        engine.Dispose();
        BleApi.Reset();
    }

    // The app closes: its device objects go, and with them the links.
    static void Quit()
    {
        if (DeviceBatteryView.ins) Object.DestroyImmediate(DeviceBatteryView.ins.gameObject);
        if (SB_EventSystem.ins) Object.DestroyImmediate(SB_EventSystem.ins.gameObject);
        if (!BluetoothAim.ins) return;
        if (BluetoothAim.ins.getValsaNiaHelper2P()) Object.DestroyImmediate(BluetoothAim.ins.getValsaNiaHelper2P().gameObject);
        Object.DestroyImmediate(BluetoothAim.ins.gameObject);
    }

    // Runs frames until done (at most the given number), giving the server time to answer.
    static bool Until(Func<bool> done, int frames = 1000)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            EngineHost.RunFrame();
            Thread.Sleep(5);
        }
        return done();
    }

    // What the device screen does (DeviceView_ItemShow, SmartArcheryView/SmartGunView, ConnectGuidanceView):
    // the player slot's record gets the picked model.
    static void Pick(BluetoothPlayer player, AimDeviceType type)
    {
        AimHandler.ins.SetAimDeviceSelectIndex((int)player);
        AimHandler.ins.onCreateAimDeviceInfoById();
        AimHandler.ins.SetAimDeviceType(type);
    }

    // The first player's device comes in range and is connected; the scan runs its full 10 s.
    static void Connect(string id, string name, AimDeviceType type)
    {
        BleApi.AddDevice(id, name);
        Pick(BluetoothPlayer.FIRST_PLAYER, type);
        BluetoothAim.ins.DoConnect();
        Assert.Equal(global::BluetoothStatusEnum.Connecting, BluetoothAim.ins.status);
        EngineHost.RunFrames(10 * 60 + 5);
        Assert.Equal(global::BluetoothStatusEnum.ConnectSuccess, BluetoothAim.ins.status);
    }

    static void Send(string id, params byte[][] packets)
    {
        foreach (byte[] packet in packets) Assert.True(BleApi.Notify(id, packet));
        EngineHost.RunFrame();
    }

    // A 27-byte 9-axis frame, 10 ms after the one before: gyroscope low byte first, accelerometer and
    // magnetometer high byte first, then minute, second and the millisecond's low and high byte.
    static byte[] Imu(int i)
    {
        short[] gyr = { (short)(100 + i % 7), (short)(900 + i % 5), (short)(-100 - i % 3) }, acc = { 0, 16000, 200 }, mag = { 300, -200, 50 };
        var b = new byte[27];
        for (int k = 0; k < 3; k++)
        {
            b[2 * k] = (byte)gyr[k];
            b[2 * k + 1] = (byte)(gyr[k] >> 8);
            b[6 + 2 * k] = (byte)(acc[k] >> 8);
            b[7 + 2 * k] = (byte)acc[k];
            b[12 + 2 * k] = (byte)(mag[k] >> 8);
            b[13 + 2 * k] = (byte)mag[k];
        }
        int ms = i * 10;
        b[18] = (byte)(ms / 60000);
        b[19] = (byte)(ms / 1000 % 60);
        b[20] = (byte)(ms % 1000);
        b[21] = (byte)(ms % 1000 >> 8);
        return b;
    }

    static byte[] Shot(byte id, byte t1, byte t2) => new byte[] { 0x5B, id, t1, t2, (byte)(0x5B + id + t1 + t2) };

    static string LastWrite() => Encoding.ASCII.GetString(BleApi.WriteLog.Last().data);

    [Fact]
    public void BowConnectsBindsItsMacAndItsImuFramesTurnTheAim()
    {
        Connect(Bow, "HOUYI", AimDeviceType.HOUYI);
        for (int i = 0; i < 120; i++) Send(Bow, Imu(i));
        string mac = Bow.Substring(Bow.LastIndexOf('-') + 1);
        Assert.Equal(mac, BluetoothAim.ins.curMac);
        Assert.Equal(mac, LoginMgr.myUserInfo.mac);
        AimDeviceInfo saved = JsonUtility.FromJson<AimDeviceInfos>(PlayerPrefs.GetString("aim-device-info-0")).arry.Single();
        Assert.True(saved.bInitMac);
        Assert.Equal((mac, (int)AimDeviceType.HOUYI), (saved.mac, saved.type));
        Assert.True(Quaternion.Angle(CameraToLook.ins.localRotation, Quaternion.identity) > 5);
        Assert.Empty(errors);
    }

    // A 39-byte 6+6+3 frame is read through its first gyroscope and accelerometer, then its magnetometer and time.
    [Fact]
    public void NineAxisHandlerReadsA39ByteFrameByItsFirstSensors()
    {
        var from27 = new List<Quaternion>();
        var from39 = new List<Quaternion>();
        var h27 = new Axis9Handler(q => from27.Add(zaldarel.Bow.Extension.ToUnityQuaternion(q)), () => { }, r => { });
        var h39 = new Axis9Handler(q => from39.Add(zaldarel.Bow.Extension.ToUnityQuaternion(q)), () => { }, r => { });
        h27.Init();
        h39.Init();
        for (int i = 0; i < 60; i++)
        {
            byte[] b = Imu(i);
            h27.Update(b);
            h39.Update(b[..6].Concat(new byte[6]).Concat(b[6..12]).Concat(new byte[6]).Concat(b[12..]).ToArray());
        }
        Assert.Equal(from27, from39);
        Assert.Contains(from39, q => Quaternion.Angle(q, Quaternion.identity) > 5);
    }

    // The cross key ("f1") recentres the aim of a HOUYI (and of a gun or no model); on the other bows it is the
    // crosshair key.
    [Fact]
    public void CrossKeyRecentresAHouyiAndIsTheCrosshairKeyOfAnArtemis()
    {
        Connect(Bow, "HOUYI", AimDeviceType.HOUYI);
        int crossKeys = 0;
        AimHandler.ins.OnCrossBtnEvent += () => crossKeys++;
        for (int i = 0; i < 60; i++) Send(Bow, Imu(i));
        Send(Bow, new byte[] { (byte)'f', (byte)'1' });
        Assert.True(Quaternion.Angle(CameraToLook.ins.localRotation, Quaternion.identity) < 0.01f);
        AimHandler.ins.SetAimDeviceType(AimDeviceType.ARTEMIS);
        for (int i = 60; i < 120; i++) Send(Bow, Imu(i));
        Send(Bow, new byte[] { (byte)'f', (byte)'1' });
        Assert.Equal(1, crossKeys);
        Assert.True(Quaternion.Angle(CameraToLook.ins.localRotation, Quaternion.identity) > 5);
        Assert.Empty(errors);
    }

    // The scan takes only names of the picked model (or with "WF"), however strong another model's signal.
    [Fact]
    public void ScanPicksADeviceOfThePickedModel()
    {
        string houyiPro = $"BluetoothLE#HouyiPro{s_Run}-0A0B0C0D0E{s_Run:X2}";
        BleApi.AddDevice(houyiPro, "HOUYI Pro", -30);
        Connect(Bow, "ARTEMIS Pro", AimDeviceType.ARTEMISPRO);
        Assert.True(BleApi.Notify(Bow, new byte[] { 80, 10 }));
        Assert.False(BleApi.Notify(houyiPro, new byte[] { 80, 10 }));
    }

    // Guns send their data flagged for decryption; with no cipher known the packets pass as received, so the
    // shot's speed comes from its own time bytes. The link's repeat of a packet (same id) is dropped, and the
    // IMU does not aim an infrared device.
    [Fact]
    public void GunShotPacketFiresTheShotFromItsBytesAsSent()
    {
        GlobalData.MyDeviceMode = DeviceMode.Gun;
        BluetoothAim.ins.NeedDecryption = true;
        Connect(Gun, "Pistol M9", AimDeviceType.Gun);
        var speeds = new List<float>();
        ShootCheck.ins.OnGameShoot += speeds.Add;
        Send(Gun, Shot(7, 10, 10), Shot(7, 10, 10), Shot(8, 30, 10));
        for (int i = 0; i < 30; i++) Send(Gun, Imu(i));
        float weight = Mathf.Sqrt(CommonConfig.arrowWeight / UserSettings.ins.actualArrowWeight);
        Assert.Equal(new[] { 25f * weight, 12.5f * weight }, speeds.ToArray(), (a, b) => Mathf.Abs(a - b) < 1e-3f);
        Assert.Equal((30, 10), (ShootCheck.ins.byteTime1, ShootCheck.ins.byteTime2));
        Assert.True(BluetoothAim.ins.NeedDecryption);
        Assert.Equal(Quaternion.identity, CameraToLook.ins.localRotation);
        Assert.Empty(errors);
    }

    // DeviceBatteryView asks for the battery every 5 s once the device's data is over 5 s old (by the wall
    // clock, so the data's time is set back here); the answer lands in the view.
    [Fact]
    public void BatteryIsPolledAndItsAnswerShown()
    {
        Connect(Bow, "HOUYI", AimDeviceType.HOUYI);
        Send(Bow, Imu(0));
        BluetoothAim.ins.hasDataTime -= 6000;
        EngineHost.RunFrames(5 * 60 + 5);
        Assert.Equal((Bow, "{0000fff2-0000-1000-8000-00805f9b34fb}", DeviceConfig.CmdBattery), (BleApi.WriteLog.Last().deviceId, BleApi.WriteLog.Last().characteristicUuid, LastWrite()));
        Send(Bow, new byte[] { 80, 10 });
        Assert.Equal(80, DeviceBatteryView.ins.batteryValue);
        Assert.Empty(errors);
    }

    // The bow as a mouse on the menus: its two-button key ("f2") wakes the pointer, the aim places it (straight
    // ahead is the screen's centre), and a shot clicks the button under it.
    [Fact]
    public void BowKeyWakesThePointerAndAShotClicksTheButtonUnderIt()
    {
        Object.Instantiate(Resources.Load("Prefabs/SB_EventSystem"));
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster));
        var button = Build.Child(canvas, "Button", typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        Connect(Bow, "HOUYI", AimDeviceType.HOUYI);
        Assert.False(SB_EventSystem.ins.simulateMouseIsAwaked);
        Send(Bow, new byte[] { (byte)'f', (byte)'2' });
        EngineHost.RunFrames(5);
        Assert.True(SB_EventSystem.ins.simulateMouseIsAwaked);
        Assert.Same(button, SB_EventSystem.ins.mouseConfirm.GetSelectable());
        Send(Bow, Shot(1, 10, 10));
        Assert.Equal(1, clicks);
        Assert.Empty(errors);
    }

    // The device reports its type and platform when asked, then its magazine and chamber: each reaches the
    // app's listeners (the Shot Simulator's Main and TrainTaskLoader) under the SDK's enum members.
    [Fact]
    public void GunReportsItsTypeMagazineAndChamber()
    {
        Connect(Gun, "Pistol M9", AimDeviceType.Gun);
        var info = new List<(ConnectPlatform, BluetoothDeviceType)>();
        var states = new List<(BluetoothDeviceType, BluetoothDeviceStatus)>();
        BluetoothAim.ins.OnDeviceAndSystemInfoEvent += (p, t) => info.Add((p, t));
        BluetoothAim.ins.OnBleDeviceState += (t, s) => states.Add((t, s));
        BluetoothAim.ins.GetDeviceAndSystemInfoEvent();
        Assert.Equal(DeviceConfig.CmdDeviceInfo, LastWrite());
        // Two-byte packets are keys and battery, so a state packet carries a byte more.
        Send(Gun, new byte[] { (byte)'^', 5, 3 }, new byte[] { (byte)'\\', 0, 0 }, new byte[] { (byte)'\\', 1, 0 }, new byte[] { (byte)'`', 1, 0 }, new byte[] { (byte)'`', 0, 0 });
        Assert.Equal((ConnectPlatform.PC, BluetoothDeviceType.Project_Gun), info.Single());
        Assert.Equal(new[] { BluetoothDeviceStatus.MagazineSeparation, BluetoothDeviceStatus.MagazineLoading, BluetoothDeviceStatus.Chambered, BluetoothDeviceStatus.ChamberEmpty },
            states.Select(s => s.Item2));
        Assert.All(states, s => Assert.Equal(BluetoothDeviceType.Project_Gun, s.Item1));
        Assert.Empty(errors);
    }

    // A drop shows when a write to the device fails; the bonded bow then reconnects by its MAC at once,
    // though another bow of its model is nearer; the player's own disconnect ends the link.
    [Fact]
    public void DroppedBowIsNoticedAndReconnectsByItsBondedMac()
    {
        Connect(Bow, "HOUYI", AimDeviceType.HOUYI);
        Send(Bow, new byte[] { 80, 10 });
        Assert.True(AimHandler.ins.aimDeviceInfo.bInitMac);
        BleApi.RemoveDevice(Bow);
        BluetoothAim.ins.RequestBattery();
        EngineHost.RunFrame();
        Assert.Equal(global::BluetoothStatusEnum.ConnectFail, BluetoothAim.ins.status);

        BleApi.AddDevice(Bow, "HOUYI");
        BleApi.AddDevice($"BluetoothLE#Other{s_Run}-0A0B0C0D0E{s_Run:X2}", "HOUYI", -30);
        BluetoothAim.ins.DoConnect();
        EngineHost.RunFrames(10);
        Assert.Equal(global::BluetoothStatusEnum.ConnectSuccess, BluetoothAim.ins.status);
        Assert.True(BleApi.Notify(Bow, new byte[] { 70, 10 }));

        BluetoothAim.ins.DoConnect();
        Assert.Equal(global::BluetoothStatusEnum.Connect, BluetoothAim.ins.status);
        Assert.False(BleApi.Notify(Bow, new byte[] { 60, 10 }));
        Assert.Empty(errors);
    }

    [Fact]
    public void CancelledConnectStopsTheScan()
    {
        BleApi.AddDevice(Bow, "HOUYI");
        Pick(BluetoothPlayer.FIRST_PLAYER, AimDeviceType.HOUYI);
        BluetoothAim.ins.DoConnect();
        EngineHost.RunFrames(60);
        BluetoothAim.ins.onCancelAllConnecting(global::BluetoothStatusEnum.Connect);
        EngineHost.RunFrames(10 * 60);
        Assert.Equal(global::BluetoothStatusEnum.Connect, BluetoothAim.ins.status);
        Assert.False(BleApi.Notify(Bow, new byte[] { 80, 10 }));
        Assert.Empty(errors);
    }

    // The second player's gun links through its own ValsaNiaHelper beside the first player's bow: its record
    // binds the gun's MAC, its shots and rotation go to the SDK's events and not to the first player's.
    [Fact]
    public void SecondPlayersGunLinksThroughTheSdkBesideTheFirstPlayersBow()
    {
        Connect(Bow, "HOUYI", AimDeviceType.HOUYI);
        BleApi.AddDevice(Gun, "Pistol M9");
        Pick(BluetoothPlayer.SECOND_PLAYER, AimDeviceType.Gun);
        BluetoothAim.ins.DoConnect2P();
        ValsaNiaHelper helper = BluetoothAim.ins.getValsaNiaHelper2P();
        Assert.Equal(BelraLio.BluetoothStatusEnum.Connecting, helper.GetBluetoothStatus());
        EngineHost.RunFrames(10 * 60 + 5);
        Assert.Equal(BelraLio.BluetoothStatusEnum.Connected, helper.GetBluetoothStatus());
        Assert.True(BluetoothStatus.IsAllConnected());

        var speeds1P = new List<float>();
        var speeds2P = new List<float>();
        var rotations = new List<Quaternion>();
        ShootCheck.ins.OnGameShoot += speeds1P.Add;
        helper.OnShooting += speeds2P.Add;
        helper.OnRotationUpdate += rotations.Add;
        Send(Gun, Shot(3, 10, 10), new byte[] { 55, 10 });
        for (int i = 0; i < 60; i++) Send(Gun, Imu(i));
        string mac = Gun.Substring(Gun.LastIndexOf('-') + 1);
        Assert.Equal(mac, helper.GetMacAddress());
        Assert.Equal(mac, AimHandler.ins.GetAimDeviceInfo(BluetoothPlayer.SECOND_PLAYER).mac);
        Assert.Equal(25f, speeds2P.Single(), 3);
        Assert.Empty(speeds1P);
        Assert.Equal(55, BluetoothAim.ins.get2PBattery());
        Assert.Contains(rotations, r => Quaternion.Angle(r, Quaternion.identity) > 5);
        Assert.Equal(Quaternion.identity, CameraToLook.ins.localRotation);
        BluetoothAim.ins.DoConnect2P();
        Assert.Equal(BelraLio.BluetoothStatusEnum.None, helper.GetBluetoothStatus());
        Assert.False(BluetoothStatus.IsAllConnected());
        Assert.Empty(errors);
    }

    // A signed-in player (as Login leaves one) calibrates both gyroscopes; the records go to the server by
    // the devices' MACs. On the next launch Home reconnects the bonded bow and gun, and their records come back.
    [Fact]
    public void GyroCalibrationsAreSavedAndComeBackWhenHomeReconnects()
    {
        SignIn();
        Connect(Bow, "HOUYI", AimDeviceType.HOUYI);
        BleApi.AddDevice(Gun, "Pistol M9");
        Pick(BluetoothPlayer.SECOND_PLAYER, AimDeviceType.Gun);
        BluetoothAim.ins.DoConnect2P();
        EngineHost.RunFrames(10 * 60 + 5);

        // The calibration screens (GyrGuidanceView for the first player, DeviceCalibrateView's 2P button).
        AimHandler.ins.gyrCalibrateCompleteCount = 0;
        AimHandler.ins.CalibrateGyr(true);
        BluetoothAim.ins.OnCalibrateGyr2P();
        for (int i = 0; i < 2000; i += 50) Send(Gun, Enumerable.Range(i, 50).Select(Imu).ToArray());
        for (int i = 0; i < 50; i++) Send(Bow, Imu(i));
        Assert.Equal(100, BluetoothAim.ins.valsaNiaHelper2_Progress);
        Assert.True(BluetoothAim.ins.getValsaNiaHelper2P().IsGyrCompleted());
        Assert.Equal(50, AimHandler.ins.gyrCalibrateCompleteCount);
        AimHandler.ins.CalibrateGyr(false);
        Assert.True(AimHandler.ins.IsGyrCompleted());
        AimHandler.ins.StartCoroutine(AimHandler.ins.SaveGyr());
        Until(() => false, 100); // the records reach the server

        Quit();
        BluetoothHolder.Init();
        EngineHost.RunFrame();
        Assert.False(AimHandler.ins.IsGyrCompleted());
        BluetoothAim.ins.HomeViewConnectBLE();
        EngineHost.RunFrames(4 * 60);
        Assert.Equal(global::BluetoothStatusEnum.ConnectSuccess, BluetoothAim.ins.status);
        ValsaNiaHelper helper = BluetoothAim.ins.getValsaNiaHelper2P();
        Assert.Equal(BelraLio.BluetoothStatusEnum.Connected, helper.GetBluetoothStatus());
        Assert.False(helper.IsGyrCompleted());
        Send(Bow, Imu(0));
        Send(Gun, Imu(0));
        Assert.True(Until(() => AimHandler.ins.IsGyrCompleted() && helper.IsGyrCompleted()));
        Assert.Empty(errors);
    }

    // Registers and logs in on the stand-in server, then opens the business session, as Login and Home do.
    void SignIn()
    {
        string name = "dev" + Guid.NewGuid().ToString("N").Substring(0, 8);
        RequestResult res = null;
        CoroutineStarter.Start(Singleton<LoginController>.Instance.Register(name, "pw123456", r => res = r));
        Assert.True(Until(() => res != null));
        res = null;
        CoroutineStarter.Start(Singleton<LoginController>.Instance.LoginNormal(name, "pw123456", r => res = r));
        Assert.True(Until(() => res != null));
        string token = (string)res.data;
        CommonConfig.businessServerWsURL = token.Split('&')[2];
        PlayerPrefs.SetString("LoginToken", token);
        UserPlayer.ConnectServer();
        Assert.True(Until(() => UserPlayer.ins.loginAuthed && UserPlayer.ins.hasGetUserInfo));
    }

    // The SDK's mended slip: ValidateEmail checks the code given (a wrong one fails) instead of sending a new one.
    [Fact]
    public void ValidateEmailChecksTheGivenCode()
    {
        ValsaNiaHelper helper = ValsaNiaHelper.NewInstance();
        BelraLio.RequestResult sent = null, checkedCode = null;
        helper.SendEmailValidateCode("player@example.com", 1, r => sent = r);
        Assert.True(Until(() => sent != null));
        helper.ValidateEmail("player@example.com", 1, r => checkedCode = r);
        Assert.True(Until(() => checkedCode != null));
        Object.DestroyImmediate(helper.gameObject);
        Assert.Equal(0, sent.code);
        Assert.Equal(1, checkedCode.code);
    }
}
