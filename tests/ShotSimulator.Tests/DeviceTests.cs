using BelraLio;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel;
using Xunit;
using Status = global::BluetoothStatusEnum;
using Status2P = BelraLio.BluetoothStatusEnum;

namespace ShotSimulator.Tests;

// Aim devices in the Player: simulated bows and guns (`device`, `ble`) paired through the device screens that Home's
// connect icon opens (DeviceViewInfrared, SmartArcheryView/SmartGunView, ConnectGuidanceView), the second player's
// device through the SDK (ValsaNiaHelper), the calibration view, the device as a mouse on Home, and the SDK's own
// account and season calls against the stand-in server.
public class DeviceTests : IClassFixture<GameServerFixture>
{
    static int s_Run;
    // Fresh device ids each test: the inbox handlers of earlier runs' links stay registered (as in the app, whose links
    // live as long as it runs) and forward their old device's packets.
    readonly string Bow = $"BluetoothLE#Bow{++s_Run}-60553266FD{s_Run:X2}", Gun = $"BluetoothLE#Gun{s_Run}-A1B2C3D4E5{s_Run:X2}";
    readonly GameServerFixture server;

    public DeviceTests(GameServerFixture server) => this.server = server;

    static string Mac(string id) => id.Substring(id.LastIndexOf('-') + 1);

    static ValsaNiaHelper Helper2P => BluetoothAim.ins.getValsaNiaHelper2P();

    // The player slot's device record: the bound MAC and the model.
    static (string, AimDeviceType) Record(BluetoothPlayer player) => (AimHandler.ins.GetAimDeviceInfo(player).mac, (AimDeviceType)AimHandler.ins.GetAimDeviceInfo(player).type);

    // A user's pairing: Home's connect icon, the player's slot, the bow or gun button, the model, the guide's connect.
    static void Pair(PlayerRun run, string slot, string kind, string model)
    {
        run.Type("click IconConnect", $"click {slot}/btnBg", "click Connect1Parent/" + kind, "click " + model, "click btnConnect");
    }

    // A signed-in user, who has agreed to the location notice, whose bow (HOUYI) is paired as the first player and has
    // sent its first packet (battery 80 %); the gyroscope guide and the bow picker that the pairing leaves are closed.
    PlayerRun PairedBow(string user)
    {
        PlayerRun run = new PlayerRun();
        run.SignIn(user);
        run.Type("frames 1", "click BtnConfirm", $"device {Bow} HOUYI");
        Pair(run, "FIRST_PLAYER", "Bow", "SmartArcheryView/HOUYI");
        run.Until(() => BluetoothAim.ins.status == Status.ConnectSuccess);
        run.Type($"ble {Bow} 500A", "click GyrGuidanceView(Clone)/BtnBack", "click SmartArcheryView/BtnBack");
        return run;
    }

    void Send(PlayerRun run, string id, params byte[][] packets)
    {
        foreach (byte[] packet in packets) run.Type($"ble {id} {Convert.ToHexString(packet)}");
    }

    // A 27-byte 9-axis frame, 10 ms after the one before: gyroscope low byte first, accelerometer and magnetometer high
    // byte first, then minute, second and the millisecond's low and high byte.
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

    // The device streams frames as fast as the link takes them (100 a second), more than one a frame.
    static void Stream(string id, int from, int count)
    {
        for (int i = from; i < from + count; i++)
        {
            Assert.True(BleApi.Notify(id, Imu(i)));
            if (i % 50 == 0) EngineHost.RunFrame();
        }
        EngineHost.RunFrame();
    }

    static byte[] Shot(byte id, byte t1, byte t2) => new byte[] { 0x5B, id, t1, t2, (byte)(0x5B + id + t1 + t2) };

    static byte[] Key(char key) => new byte[] { (byte)'f', (byte)key };

    static string Label(string path) => Player.Program.Find(path).GetComponent<Text>().text;

    // The first player's bow and the second player's gun, both in range before the scans: each scan takes its own
    // model. Each record binds its device's MAC on the first packet; the gun's shots and battery go to the SDK's helper,
    // not to the first player's.
    [Fact]
    public void BowPairsAsFirstPlayerAndGunAsSecondThroughTheDeviceScreens()
    {
        using PlayerRun run = PairedBow("pair01");
        run.Type($"device {Gun} Pistol M9");
        Pair(run, "SECOND_PLAYER", "Gun", "SmartGunView/PistolM9");
        run.Until(() => Helper2P && Helper2P.GetBluetoothStatus() == Status2P.Connected);
        var speeds1P = new List<float>();
        var speeds2P = new List<float>();
        ShootCheck.ins.OnGameShoot += speeds1P.Add;
        Helper2P.OnShooting += speeds2P.Add;
        Send(run, Gun, Shot(3, 10, 10), new byte[] { 55, 10 });
        run.Type("frames 300");

        Assert.Equal((Mac(Bow), AimDeviceType.HOUYI), Record(BluetoothPlayer.FIRST_PLAYER));
        Assert.Equal((Mac(Gun), AimDeviceType.Gun), Record(BluetoothPlayer.SECOND_PLAYER));
        Assert.Equal(Mac(Bow), LoginMgr.myUserInfo.mac);
        Assert.True(BluetoothStatus.IsAllConnected());
        Assert.Equal(25f, speeds2P.Single(), 3);
        Assert.Empty(speeds1P);
        Assert.Equal(("HOUYI", "Pistol M9", "55%"), (Label("FIRST_PLAYER/titleText"), Label("SECOND_PLAYER/titleText"), Label("SECOND_PLAYER/betteryValue")));
        run.AssertNoErrors();
    }

    // A scan takes only the picked model: with no gun in range a picked gun is not linked and the guide stays open for
    // another try; a picked ARTEMIS Pro is linked though a HOUYI Pro's signal is stronger.
    [Fact]
    public void ScanTakesOnlyThePickedModel()
    {
        using var run = new PlayerRun();
        run.SignIn("pair02");
        string houyiPro = $"BluetoothLE#HouyiPro{s_Run}-0A0B0C0D0E{s_Run:X2}";
        BleApi.AddDevice(houyiPro, "HOUYI Pro", -30);
        run.Type($"device {Bow} ARTEMIS Pro");
        Pair(run, "FIRST_PLAYER", "Gun", "SmartGunView/PistolM9");
        run.Until(() => BluetoothAim.ins.status == Status.ConnectFail);
        Assert.NotNull(Player.Program.Find("btnConnect"));
        run.Type("click SmartGunView/BtnBack", "click Connect1Parent/Bow", "click SmartArcheryView/ARTEMISPro", "click btnConnect");
        run.Until(() => BluetoothAim.ins.status == Status.ConnectSuccess);
        run.Type($"ble {Bow} 500A");
        Assert.False(BleApi.Notify(houyiPro, new byte[] { 80, 10 }));
        Assert.Equal((Mac(Bow), AimDeviceType.ARTEMISPRO), Record(BluetoothPlayer.FIRST_PLAYER));
        run.AssertNoErrors();
    }

    // Leaving the device screens while the scan runs cancels it: the bow that then comes in range is not linked.
    [Fact]
    public void LeavingTheDeviceScreenCancelsTheScan()
    {
        using var run = new PlayerRun();
        run.SignIn("pair03");
        Pair(run, "FIRST_PLAYER", "Bow", "SmartArcheryView/HOUYI");
        Assert.Equal(Status.Connecting, BluetoothAim.ins.status);
        run.Type("click DeviceViewInfrared/BtnBack", $"device {Bow} HOUYI", "frames 700");
        Assert.Equal(Status.ConnectFail, BluetoothAim.ins.status);
        Assert.False(BleApi.Notify(Bow, new byte[] { 80, 10 }));
        run.AssertNoErrors();
    }

    // A drop shows when a write to the bow fails; the device screen's connect button then links the bonded bow again by
    // its MAC at once, though another HOUYI is nearer, and its disconnect button ends the link.
    [Fact]
    public void DroppedBowReconnectsByItsBondedMacFromTheDeviceScreen()
    {
        using PlayerRun run = PairedBow("pair04");
        BleApi.RemoveDevice(Bow);
        BluetoothAim.ins.RequestBattery();
        run.Type("frames 1");
        Assert.Equal(Status.ConnectFail, BluetoothAim.ins.status);
        string other = $"BluetoothLE#Other{s_Run}-0A0B0C0D0E{s_Run:X2}";
        run.Type($"device {Bow} HOUYI", $"device {other} HOUYI", "click Connect2Parent/Connect");
        run.Type("frames 10");
        Assert.Equal(Status.ConnectSuccess, BluetoothAim.ins.status);
        Assert.False(BleApi.Notify(other, new byte[] { 70, 10 }));
        run.Type("click Connect2Parent/Disconnect");
        Assert.Equal(Status.Connect, BluetoothAim.ins.status);
        Assert.False(BleApi.Notify(Bow, new byte[] { 60, 10 }));
        run.AssertNoErrors();
    }

    // The battery is asked for every 5 s once the bow's data is over 5 s old (by the wall clock, so the data's time is
    // set back here); the answer shows on the device screen.
    [Fact]
    public void BatteryIsPolledAndShownOnTheDeviceScreen()
    {
        using PlayerRun run = PairedBow("batt01");
        BluetoothAim.ins.hasDataTime -= 6000;
        run.Type("frames 310");
        Assert.Equal((Bow, DeviceConfig.CmdBattery), (BleApi.WriteLog.Last().deviceId, System.Text.Encoding.ASCII.GetString(BleApi.WriteLog.Last().data)));
        Send(run, Bow, new byte[] { 70, 10 });
        run.Type("frames 310");
        Assert.Equal("70%", Label("FIRST_PLAYER/betteryValue"));
        run.AssertNoErrors();
    }

    // The bow's gyroscope calibrates from the device screen's calibration button (DeviceCalibrateView's gyroscope page):
    // 2000 frames at rest complete it, and the record goes to the server by the bow's MAC.
    [Fact]
    public void GyroCalibratesFromTheDeviceScreen()
    {
        using PlayerRun run = PairedBow("gyro01");
        run.Type("click GyrCalibrate", "click Gyr/Button");
        Assert.Equal("0%", Label("progressGyrCalibrate"));
        Stream(Bow, 0, 1000);
        Assert.Equal("50%", Label("progressGyrCalibrate"));
        Stream(Bow, 1000, 1000);
        run.Type("frames 1");
        Assert.True(AimHandler.ins.IsGyrCompleted());
        Assert.Equal("100%", Label("progressGyrCalibrate"));
        server.WaitForLine("saveCalibrateRecord2");
        run.Type("click BtnFinish");
        Assert.Null(DeviceCalibrateView.ins);
        run.AssertNoErrors();
    }

    // The bow as a mouse on Home: its two-button key wakes the pointer, which the bow held still puts at the screen's
    // centre, and a shot clicks the Home button under it: the carousel's game there, whose mode choice opens again (the
    // back key closed the one that Home opens). Turned away, the pointer leaves the button and a shot clicks nothing.
    [Fact]
    public void BowShotClicksTheHomeButtonUnderItsPointer()
    {
        using PlayerRun run = PairedBow("mouse01");
        run.Type("click DeviceViewInfrared/BtnBack", "click HomeView_Tip(Clone)", "key Escape");
        Assert.Null(ModeSelectView.ins);
        MouseConfirm pointer = SB_EventSystem.ins.mouseConfirm;
        Send(run, Bow, Key('2'));
        run.Type("frames 1");
        Assert.True(SB_EventSystem.ins.simulateMouseIsAwaked);
        Assert.Equal("PheasuntHunt", pointer.GetSelectable().name);
        Send(run, Bow, Shot(1, 10, 10));
        Assert.NotNull(ModeSelectView.ins);
        Assert.Equal(4, GameMgr.judgmentGameType);

        run.Type("key Escape", "frames 60");
        Stream(Bow, 0, 300);
        run.Type("frames 10");
        Assert.Null(pointer.GetSelectable());
        Send(run, Bow, Shot(2, 10, 10));
        Assert.Null(ModeSelectView.ins);
        run.AssertNoErrors();
    }

    // A gun paired as the first player on the gun tab: its shot packets fire shots from their own time bytes (the
    // link's repeat of a packet, same id, is dropped), and it reports its type, magazine and chamber when asked.
    [Fact]
    public void PairedGunShootsAndReportsItsMagazineAndChamber()
    {
        using var run = new PlayerRun();
        run.SignIn("gun01");
        run.Type("click topBarView/Gun", $"device {Gun} Pistol M9");
        Pair(run, "FIRST_PLAYER", "Gun", "SmartGunView/PistolM9");
        run.Until(() => BluetoothAim.ins.status == Status.ConnectSuccess);
        Assert.True(BluetoothAim.ins.NeedDecryption);
        var speeds = new List<float>();
        var info = new List<(ConnectPlatform, BluetoothDeviceType)>();
        var states = new List<BluetoothDeviceStatus>();
        ShootCheck.ins.OnGameShoot += speeds.Add;
        BluetoothAim.ins.OnDeviceAndSystemInfoEvent += (p, t) => info.Add((p, t));
        BluetoothAim.ins.OnBleDeviceState += (t, s) => states.Add(s);
        Send(run, Gun, Shot(7, 10, 10), Shot(7, 10, 10), Shot(8, 30, 10));
        BluetoothAim.ins.GetDeviceAndSystemInfoEvent();
        Assert.Equal(DeviceConfig.CmdDeviceInfo, System.Text.Encoding.ASCII.GetString(BleApi.WriteLog.Last().data));
        // Two-byte packets are keys and battery, so a state packet carries a byte more.
        Send(run, Gun, new byte[] { (byte)'^', 5, 3 }, new byte[] { (byte)'\\', 0, 0 }, new byte[] { (byte)'\\', 1, 0 }, new byte[] { (byte)'`', 1, 0 }, new byte[] { (byte)'`', 0, 0 });
        float weight = Mathf.Sqrt(CommonConfig.arrowWeight / UserSettings.ins.actualArrowWeight);
        Assert.Equal(new[] { 25f * weight, 12.5f * weight }, speeds.ToArray(), (a, b) => Mathf.Abs(a - b) < 1e-3f);
        Assert.Equal((ConnectPlatform.PC, BluetoothDeviceType.Project_Gun), info.Single());
        Assert.Equal(new[] { BluetoothDeviceStatus.MagazineSeparation, BluetoothDeviceStatus.MagazineLoading, BluetoothDeviceStatus.Chambered, BluetoothDeviceStatus.ChamberEmpty }, states);
        run.AssertNoErrors();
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

    // The README's example of the SDK against the stand-in server: log in, upload a season score, get the season's
    // ranking back.
    [Fact]
    public void SdkExampleGetsTheSeasonRankingBack()
    {
        using var run = new PlayerRun();
        AccountTests.Request(cb => Singleton<LoginController>.Instance.Register("sdk01", "secret1", cb));
        BelraLio.RequestResult ranking = null;
        ValsaNiaHelper sdk = ValsaNiaHelper.NewInstance();
        sdk.Login("game1", "pc", "sdk01", "secret1", login =>
            sdk.UploadSeasonSinglePlayerGameRes("game-secret", 120, upload =>
                sdk.GetSeasonRankListByGameType("game-secret", 0, "", "", "", r => ranking = r)));
        run.Until(() => ranking != null);
        var row = ((Newtonsoft.Json.Linq.JObject)ranking.data)["list"][0];
        Assert.Equal(("sdk01", 120, 1), ((string)row["nickname"], (int)row["score"], (int)row["rankNum"]));
    }

    // The SDK's account calls: the profile is asked for only once logged in, and a registration takes the code sent
    // to the phone; the email check takes the code given (a wrong one fails) instead of sending a new one.
    [Fact]
    public void SdkAccountCallsNeedTheLoginAndTheCodes()
    {
        using var run = new PlayerRun();
        ValsaNiaHelper sdk = ValsaNiaHelper.NewInstance();
        GetUserInfoResult anonymous = null, profile = null;
        BelraLio.RequestResult sent = null, registered = null, email = null;
        sdk.GetUserInfo(r => anonymous = r);
        sdk.SendPhoneValidateCode("5550101", 1, r => sent = r);
        run.Until(() => sent != null);
        int code = int.Parse(server.WaitForLine(@"code for 5550101: (\d+)").Groups[1].Value);
        sdk.Register(0, "sdk02", "secret1", "", "5550101", code, r => registered = r);
        run.Until(() => registered != null);
        sdk.Login("game1", "pc", "sdk02", "secret1", login => sdk.GetUserInfo(r => profile = r));
        sdk.ValidateEmail("player@example.com", 1, r => email = r);
        run.Until(() => profile != null && email != null);
        Assert.Equal((false, 0, "sdk02", 1), (anonymous.success, registered.code, profile.userInfo.nickname, email.code));
    }
}
