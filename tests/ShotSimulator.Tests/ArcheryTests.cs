using System.Diagnostics;
using UnityEngine;
using Xunit;
using static Player.Program;

namespace ShotSimulator.Tests;

/// <summary>
/// What the archery tests share, on the Player's scenes (PlayerRun): a signed-in player with a simulated bow, the
/// device's aim and shots, and a second Player on the same stand-in server.
/// </summary>
static class Archery
{
    static int s_Bows;
    static byte s_Shots;

    /// <summary>
    /// A new user on Home, past the device calibration guide, with a simulated HOUYI paired as the first player through
    /// the device screens (Home's connect icon, the player's slot, the bow button, the model, the guide's connect).
    /// </summary>
    public static string SignInWithBow(this PlayerRun run, string user)
    {
        run.SignIn(user);
        LoginMgr.myUserInfo.guideFinish |= 1 << 3;
        string bow = $"BluetoothLE#ArcheryBow{++s_Bows}-B0B1B2B3B4{s_Bows:X2}";
        run.Pair("FIRST_PLAYER", bow, "HOUYI", "HOUYI", () => BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess);
        return bow;
    }

    /// <summary>
    /// A bow of that model in range, paired for that player's slot until linked, and its first packet (its battery); the
    /// screens that the pairing leaves are closed.
    /// </summary>
    public static void Pair(this PlayerRun run, string slot, string bow, string name, string model, Func<bool> linked)
    {
        if (Find("BtnConfirm")) run.Type("click BtnConfirm");
        run.Type($"device {bow} {name}", "click IconConnect", $"click {slot}/btnBg", "click Connect1Parent/Bow", "click SmartArcheryView/" + model, "click btnConnect");
        run.Until(linked);
        run.Type($"ble {bow} 500A");
        if (Find("GyrGuidanceView(Clone)/BtnBack")) run.Type("click GyrGuidanceView(Clone)/BtnBack");
        run.Type("click SmartArcheryView/BtnBack", "click DeviceViewInfrared/BtnBack");
    }

    /// <summary>Signed in (with a bow or without), past every guide, straight into the scene of that game type, as its picker loads it.</summary>
    public static GameMgr Enter(this PlayerRun run, string scene, int gameType)
    {
        LoginMgr.myUserInfo.guideFinish = ~0;
        GameMgr.gameType = gameType;
        run.Type("scene " + scene);
        run.Until(() => GameMgr.ins && ArmBow.ins && ArmBow.ins.phase >= 0);
        return GameMgr.ins;
    }

    /// <summary>The rules of a first game, a page a click (a second apart), until they close.</summary>
    public static void ReadRules(this PlayerRun run)
    {
        run.Until(() => Find("GameRuleView(Clone)/BG"));
        while (Find("GameRuleView(Clone)/BG")) run.Type("click GameRuleView(Clone)/BG", "frames 65");
    }

    /// <summary>
    /// The device's aim (the rotation its IMU frames give AimHandler) turns the bow to the point; the shot takes the aim
    /// of six physics steps ago.
    /// </summary>
    public static void Aim(this PlayerRun run, Vector3 point)
    {
        Quaternion aim = Quaternion.LookRotation(point - BowCamera.ins.transform.position);
        typeof(AimHandler).GetField("newRotation", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(AimHandler.ins, aim);
        CameraToLook.ins.localRotation = aim;
        run.Type("frames 10");
    }

    /// <summary>
    /// The bow's shot packet: its id, the two time bytes (tenths of a millisecond each to cross 5 cm of the rail; 1 ms
    /// in all by default, 25 m/s), the checksum.
    /// </summary>
    public static string Shot(string bow, byte time = 10)
    {
        byte id = ++s_Shots;
        return $"ble {bow} 5B {id:X2} {time:X2} {time:X2} {(byte)(0x5B + id + 2 * time):X2}";
    }

    /// <summary>The bow is drawn and free to shoot: no turn intro, picker or rules hold the game.</summary>
    public static bool Drawn => ArmBow.ins && ArmBow.ins.IsCanShoot() && !ArmBow.ins.banShoot && !ArmBow.ins.banLogic && !GameMgr.ins.gamePause;

    /// <summary>Once the bow is drawn, the device shoots.</summary>
    public static void Shoot(this PlayerRun run, string bow)
    {
        run.Until(() => Drawn);
        run.Type(Shot(bow));
    }

    public static T Text<T>(string path) where T : Component => Find(path).GetComponent<T>();

    /// <summary>No game picked (UserSettings as a fresh install has them comes with each PlayerRun).</summary>
    public static void Reset()
    {
        GlobalData.pkMatchType = GlobalDataTemp.pkMatchType = PKMatchType.None;
        ChallengeGameMode.enterNextLevel = null;
        GameMgr.gameType = 0;
    }
}

/// <summary>
/// A second Player (another user on another machine) on the same stand-in server: it signs in, pairs its bow through the
/// device screens and plays the commands given; its bow aims straight ahead. Said tells whether it has printed a line.
/// </summary>
sealed class Opponent : IDisposable
{
    readonly Process player;
    readonly string data = Directory.CreateTempSubdirectory("opponent-").FullName;
    readonly List<string> lines = new List<string>();

    public Opponent(string user, string bow, string commands)
    {
        AccountTests.Register(user);
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
        start.Environment["UNITY_ASSETS_FOLDER"] = Path.Combine(Engine.RepoRoot, "Assets");
        player = Process.Start(start);
        player.OutputDataReceived += (_, e) => { lock (lines) lines.Add(e.Data); };
        player.BeginOutputReadLine();
        player.StandardInput.Write($"frames 120\ntype inputUsername {user}\ntype inputPassword secret1\nclick Login\nframes 240\nclick BtnConfirm\n"
            + $"device {bow} HOUYI\nclick IconConnect\nclick FIRST_PLAYER/btnBg\nclick Connect1Parent/Bow\nclick SmartArcheryView/HOUYI\nclick btnConnect\nframes 700\n"
            + $"ble {bow} 500A\nclick GyrGuidanceView(Clone)/BtnBack\nclick SmartArcheryView/BtnBack\nclick DeviceViewInfrared/BtnBack\n{commands}\n");
        player.StandardInput.Flush();
    }

    public bool Said(string line)
    {
        lock (lines) return lines.Contains(line);
    }

    public void Dispose()
    {
        player.Kill(true);
        player.WaitForExit();
        player.Dispose();
        Directory.Delete(data, true);
    }
}

/// <summary>Scene Game (the time-limit game and local or online PK, built by GameMgr) and the split screen of GameDouble.</summary>
public class ArcheryTests : IClassFixture<GameServerFixture>, IDisposable
{
    public void Dispose()
    {
        Archery.Reset();
        AccountTests.EndOpenSessions();
    }

    // From Home's first cell, alone: the rules, the distance picker, an arrow scored by its distance from the centre,
    // and at the end of the clock the settle view with the score kept as the best at that distance; home shows the
    // play record on the way.
    [Fact]
    public void TimeLimitGame_FromHome_ScoresByDistanceFromCentre_TheClockEndsInTheSettleView()
    {
        using var run = new PlayerRun();
        string bow = run.SignInWithBow("timed01");
        run.Type("click OlynpicArchery", "click btnSingle");
        run.ReadRules();
        run.Type("click Layout/Item(Clone)");
        Assert.Equal(20, TargetBody.ins.GetDistance());
        var mode = (TimeLimitGameMode)GameMgr.ins.gameMode;
        run.Aim(TargetBody.ins.transform.position + new Vector3(0.3f, 0, 0));
        run.Shoot(bow);
        run.Until(() => mode.score > 0);
        Assert.InRange(mode.score, 4.8f, 5f);

        run.Until(() => Find("TimeLimitGameSettleView(Clone)"));
        run.Type("frames 1");
        Assert.Equal(mode.score.ToString("f1"), Archery.Text<UnityEngine.UI.Text>("TimeLimitGameSettleView(Clone)/Score").text);
        Assert.Equal("0", Archery.Text<UnityEngine.UI.Text>("StarNumber").text);
        Assert.Equal(mode.score, LoginMgr.myUserInfo.timeLimitGameScores["20"]);
        run.Type("click BtnHome");
        Assert.Equal("1", Archery.Text<UnityEngine.UI.Text>("GameResultView(Clone)/shootCount").text);
        run.Type("click GameResultView(Clone)/back");
        run.Until(() => PlayerRun.Scene == "Home");
        run.AssertNoErrors();
    }

    // With a gun, from Home's gun cell: the time-limit game shows the gun's crosshair, and a shot straight ahead scores.
    [Fact]
    public void TimeLimitGame_WithAGun_AShotScores()
    {
        using var run = DeviceRun.Home("gunarch01");
        run.Type("click OlynpicArcheryGun", "click btnSingle");
        run.ReadRules();
        run.Type("click Layout/Item(Clone)");
        var mode = (TimeLimitGameMode)GameMgr.ins.gameMode;
        DeviceRun.Shoot(run);
        run.Until(() => mode.score > 0);
        run.AssertNoErrors();
    }

    // The mistake case: a shot fired while a picker holds the game (the distance picker, a hunt's level picker) is
    // dropped; no arrow leaves the bow.
    [Fact]
    public void AShotWhileAPickerIsOpenDoesNotCount()
    {
        using var run = new PlayerRun();
        string bow = run.SignInWithBow("picky01");
        LoginMgr.myUserInfo.guideFinish = ~0;
        run.Type("click OlynpicArchery", "click btnSingle");
        run.Until(() => Find("Layout/Item") && ArmBow.ins.IsCanShoot());
        run.Type(Archery.Shot(bow));
        run.Type("frames 30");
        Assert.Empty(Arrow.arrowSet);
        run.Type("click Layout/Item");
        run.Shoot(bow);
        run.Until(() => Arrow.arrowSet.Count == 1);

        run.Type("click Button0");
        run.Type("click GameResultView(Clone)/back");
        run.Until(() => PlayerRun.Scene == "Home" && Find("HareHunt"));
        run.Type("click HareHunt", "click btnSingle");
        run.Until(() => Find("Level1") && ArmBow.ins.IsCanShoot());
        run.Type(Archery.Shot(bow));
        run.Type("frames 30");
        Assert.Empty(Arrow.arrowSet);
        run.AssertNoErrors();
    }

    // Two players on one bow, from Home's cell: roles, then 3 arrows each a round, the one behind shooting first; a
    // round won is 2 points, and 6 with a lead wins. Player 1 hits the centre, player 2 half way out.
    [Fact]
    public void LocalPK_FromHome_PlayersAlternate_TheFirstToSixPointsWins()
    {
        using var run = new PlayerRun();
        string bow = run.SignInWithBow("duel01");
        run.Type("click OlynpicArchery", "click btnLocalPK", "click Player2/Right", "click btnStart");
        run.ReadRules();
        var mode = (PKGameMode)GameMgr.ins.gameMode;
        string shooters = "";
        while (!GameMgr.ins.gameOver)
        {
            run.Until(() => GameMgr.ins.gameOver || Archery.Drawn);
            if (GameMgr.ins.gameOver) break;
            int shooter = mode.currentPlayerIndex;
            shooters += shooter;
            run.Aim(TargetBody.ins.transform.position + new Vector3(0.3f * shooter, 0, 0));
            run.Shoot(bow);
            // The next turn clears the arrows.
            run.Until(() => GameMgr.ins.gameOver || Arrow.arrowSet.Count == 0);
        }
        Assert.Equal("010101" + "101010" + "101010", shooters);
        run.Until(() => Find("PKGameSettleView(Clone)"));
        run.Type("frames 1");
        Assert.True(Find("PKGameSettleView(Clone)/Win1"));
        Assert.Null(Find("PKGameSettleView(Clone)/Win2"));
        Assert.Equal("6", Archery.Text<UnityEngine.UI.Text>("Score1/Text").text);
        Assert.Equal("0", Archery.Text<UnityEngine.UI.Text>("Score2/Text").text);
        run.AssertNoErrors();
    }

    // Online PK between two Players on one server: each picks the online match from Home's cell and the server pairs
    // them; turns pass between the machines. The other player hits the centre, this one half way out, so the other
    // wins 6 to 0.
    [Fact]
    public void OnlinePK_TwoPlayersOnOneServer_TakeTurnsUntilTheSettleViewShowsTheWinner()
    {
        using var run = new PlayerRun();
        string shots = string.Concat(Enumerable.Range(1, 60).Select(i => Archery.Shot("BluetoothLE#Rival-C0C1C2C3C4C5") + "\nframes 120\n"));
        using var rival = new Opponent("rival01", "BluetoothLE#Rival-C0C1C2C3C4C5", "click OlynpicArchery\nclick btnNetworkPK\nclick btnMatchObj\nframes 300\n" + shots);
        string bow = run.SignInWithBow("online01");
        LoginMgr.myUserInfo.guideFinish = ~0;
        run.Until(() => rival.Said("> done: click btnMatchObj"), 60);
        run.Type("click OlynpicArchery", "click btnNetworkPK", "click btnMatchObj");
        run.Until(() => PlayerRun.Scene == "Game" && ((PKGameMode_OnlinePK)GameMgr.ins.gameMode).IsMyPlayerInited());
        var mode = (PKGameMode_OnlinePK)GameMgr.ins.gameMode;
        while (!GameMgr.ins.gameOver)
        {
            run.Until(() => GameMgr.ins.gameOver || mode.IsMyPlayerRunning() && Archery.Drawn, 60);
            if (GameMgr.ins.gameOver) break;
            run.Aim(TargetBody.ins.transform.position + new Vector3(0.3f, 0, 0));
            run.Shoot(bow);
            run.Until(() => GameMgr.ins.gameOver || !mode.IsMyPlayerRunning(), 60);
        }
        run.Until(() => Find("PKGameSettleView(Clone)"));
        run.Type("frames 1");
        int me = mode.myPlayerIndex;
        Assert.Equal(new[] { 0, 6 }, me == 0 ? mode.gameLogic.totalScores : mode.gameLogic.totalScores.Reverse().ToArray());
        Assert.True(Find($"PKGameSettleView(Clone)/Win{2 - me}"));
        Assert.Null(Find($"PKGameSettleView(Clone)/Win{1 + me}"));
        // Home, while the other still sends its game: what comes after this player let the room go is dropped.
        run.Type("click BtnHome", "click GameResultView(Clone)/back");
        run.Until(() => PlayerRun.Scene == "Home");
        run.Type("frames 60");
        run.AssertNoErrors();
    }

    // A friend's PK invite from the match view's friend tab reaches this player as a notice with the friend's name and
    // the game. Refused, it closes the friend's matching view; the next one, accepted, takes both into the game.
    [Fact]
    public void FriendPK_TheInviteIsRefusedThenAccepted_BothEnterTheGame()
    {
        using var run = new PlayerRun();
        UserPlayer inviter = HomeTests.Other("inviter01");
        int inviterId = LoginMgr.myUserInfo.id;
        run.SignIn("invitee01");
        int me = LoginMgr.myUserInfo.id;
        inviter.call("friendComp.requestAddFriend", me);
        run.Until(() => Find("friendBarTipBottom"));
        run.Type("click IconFriend");
        run.Until(() => Find($"{inviterId}/BtnAgree"));
        run.Type($"click {inviterId}/BtnAgree", "click SocialView(Clone)/BtnBack");
        using var friend = new Opponent("inviter01", "BluetoothLE#Friend-F0F1F2F3F4F5", "click OlynpicArchery\nclick btnNetworkPK\nclick friendObj\n"
            + $"click Player2/MatchHeadBG\nframes 60\nclick {me}/BtnPK\nclick btnMatchObj\nframes 600\nclick PKMatchingView(Clone)/btnBack\nclick btnMatchObj\nframes 1200\n");
        run.Until(() => Find("PKInviteNotice(Clone)"), 60);
        Assert.Equal("inviter01", Archery.Text<UnityEngine.UI.Text>("Item/Name").text);
        Assert.EndsWith(TextAutoLanguage2.GetTextByKey("tip_pk_gametype_1"), Archery.Text<UnityEngine.UI.Text>("Item/Tip").text);
        run.Type("click Item/BtnNo");
        run.Until(() => friend.Said("> failed: click PKMatchingView(Clone)/btnBack"), 60);
        run.Until(() => Find("PKInviteNotice(Clone)"), 60);
        run.Type("click Item/BtnYes");
        run.Until(() => PlayerRun.Scene == "Game" && ((PKGameMode_OnlinePK)GameMgr.ins.gameMode).IsMyPlayerInited());
        run.Type("frames 1");
        Assert.Equal(("inviter01", "invitee01"), (Archery.Text<UnityEngine.UI.Text>("name1P").text, Archery.Text<UnityEngine.UI.Text>("name2P").text));
        run.AssertNoErrors();
    }

    // Split screen (scene GameDouble, started as the editor plays it): each player's device shoots at that player's
    // face, both at once, for 60 s; each hit scores to its shooter and the settle view names the winner.
    [Fact]
    public void SplitScreen_EachDeviceScoresOnItsOwnFace_TheClockEndsWithAWinner()
    {
        using var run = new PlayerRun();
        string bow = run.SignInWithBow("split01");
        const string second = "BluetoothLE#SecondBow-D0D1D2D3D4D5";
        run.Pair("SECOND_PLAYER", second, "HOUYI Pro", "HOUYIPro", () => BluetoothAim.ins.getValsaNiaHelper2P()?.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connected);
        run.Type("scene GameDouble", "click Layout/Item(Clone)");
        var faces = UnityEngine.Object.FindObjectsOfType<TargetBodyNew>().OrderBy(t => t.transform.position.x).ToArray();
        Assert.All(faces, f => Assert.Equal(20, f.GetDistance()));
        var game = GameController.ins;
        // Both bows drawn, then aimed: the shot takes the aim that each holds then.
        run.Until(() => game.GetArmBowDoublePlayer(PlayerType.FirstPlayer).IsCanShoot() && game.GetArmBowDoublePlayer(PlayerType.SecondPlayer).IsCanShoot());
        // The first player's aim as its IMU gives it (AimHandler turns CameraToLook to it while the bow runs its nine axes).
        Quaternion aim = Quaternion.LookRotation(faces[0].transform.position - game.GetBowCameraDoublePlayer(PlayerType.FirstPlayer).transform.position);
        AimHandler.ins.SetNewRotation(aim);
        CameraToLook.ins.localRotation = aim;
        CameraToLookNew.ins.localRotation2P = Quaternion.LookRotation(faces[1].transform.position + new Vector3(0, 0.3f, 0) - game.GetBowCameraDoublePlayer(PlayerType.SecondPlayer).transform.position);
        // The second player's device reports its rail speed as such (50 m/s), the first player's is weighed for the arrow.
        run.Type("frames 10", Archery.Shot(bow), Archery.Shot(second, 5));
        run.Until(() => game.scores[0] > 0 && game.scores[1] > 0);
        Assert.InRange(game.scores[0], 9.8f, 10f);
        Assert.InRange(game.scores[1], 4.8f, 5f);

        run.Until(() => game.gameOver);
        Assert.True(Find("PKGameSettleView/Win1"));
        Assert.Null(Find("PKGameSettleView/Win2"));
        Assert.Equal("9.9", Archery.Text<UnityEngine.UI.Text>("Score1/Text").text);

        // With a scope worn (bought with the test's own diamonds), the first player's scope choice is kept on leaving.
        PlayerPrefs.SetInt("Diamond", 10);
        PropMgr.ins.buyProp(PropMgr.ins.ListForShop().First(p => p is PropScaleAim));
        PropMgr.ins.useProp(PropMgr.ins.ListForBag()[0]);
        run.Type("click btnScaleAim1P", "click btnBack");
        Assert.Equal(1, PlayerPrefs.GetInt("ScaleAim,0," + LoginMgr.myUserInfo.id));
        run.AssertNoErrors();
    }

    // The device guide's trial game has no distance picker, for that game only. Pausers don't undo each other: the
    // clock stands while any locker is held.
    [Fact]
    public void TrialGameSkipsThePicker_PauseLockersHoldTheClockUntilTheLastGoes()
    {
        using var run = new PlayerRun();
        GameMgr.bShowDistance = false;
        run.SignIn("trial01");
        var mode = (TimeLimitGameMode)run.Enter("Game", 1).gameMode;
        EngineHost.RunFrames(90);
        Assert.Null(TimeLimitGameDistanceSelectView.ins);
        Assert.Equal("00 : 59", mode.GetTimeStr());
        object a = new(), b = new();
        GameMgr.ins.addLockerForGamePause(a);
        GameMgr.ins.addLockerForGamePause(b);
        GameMgr.ins.addLockerForGamePause(b);
        EngineHost.RunFrames(120);
        GameMgr.ins.removeLockerForGamePause(b);
        EngineHost.RunFrames(120);
        Assert.Equal("00 : 59", mode.GetTimeStr());
        GameMgr.ins.removeLockerForGamePause(a);
        EngineHost.RunFrames(120);
        Assert.NotEqual("00 : 59", mode.GetTimeStr());
        run.Type("scene Home");
        EngineHost.RunFrame();
        Assert.True(GameMgr.bShowDistance);
    }

    // The HUD's back button ends the game: the play record (time, shots) goes to the server and shows in the result
    // view, whose back button goes Home.
    [Fact]
    public void LeavingAGame_UploadsThePlayRecord_ShowsItThenGoesHome()
    {
        using var run = new PlayerRun();
        run.SignIn("leaver01");
        run.Enter("Game", 1);
        EngineHost.RunFrames(10 * 60);
        GameMgr.ins.userGameAnalyse.onShootEvent();
        run.Type("click Button0");
        Assert.Equal("10", Archery.Text<UnityEngine.UI.Text>("GameResultView(Clone)/second").text);
        Assert.Equal("1", Archery.Text<UnityEngine.UI.Text>("GameResultView(Clone)/shootCount").text);
        Newtonsoft.Json.Linq.JArray plays = null;
        UserPlayer.ins.call("UserGameAnalyseComp.getUserGamePlayTime", null, (Action<Newtonsoft.Json.Linq.JArray>)(r => plays = r));
        run.Until(() => plays != null);
        Assert.Equal(10, (int)Assert.Single(plays)["totalDuration"]);
        run.Type("click GameResultView(Clone)/back");
        run.Until(() => PlayerRun.Scene == "Home");
        run.AssertNoErrors();
    }

    // Stars are whole tens of points; the best score is kept per distance and replaced only when beaten.
    [Fact]
    public void TimeLimitSettle_StarsPerTenPoints_BestPerDistanceKeptUnlessBeaten()
    {
        using var run = new PlayerRun();
        run.SignIn("stars01");
        var mode = (TimeLimitGameMode)run.Enter("Game", 1).gameMode;
        TimeLimitGameMode.distance = 50;
        LoginMgr.myUserInfo.timeLimitGameScores["50"] = 30;
        mode.score = 27.5f;
        Assert.Equal(new object[] { 2, 27.5f }, mode.Settle());
        Assert.Equal(30, LoginMgr.myUserInfo.timeLimitGameScores["50"]);
        mode.score = 31;
        Assert.Equal(new object[] { 3, 31f }, mode.Settle());
        Assert.Equal(31, LoginMgr.myUserInfo.timeLimitGameScores["50"]);
    }

    // Five drawn rounds (1 point each) bring a sixth round of one arrow each; drawn again, the game is a draw, and the
    // settle view shows a draw for both.
    [Fact]
    public void LocalPK_TiedAfterFiveRounds_OneArrowTieBreak_ThenADraw()
    {
        using var run = new PlayerRun();
        GlobalData.pkMatchType = PKMatchType.LocalPK;
        run.SignIn("tied01");
        var mode = (PKGameMode)run.Enter("Game", 2).gameMode;
        for (int shot = 0; shot < 30; shot++)
        {
            mode.HitTarget(5);
            Assert.True(mode.DoNextShoot());
        }
        Assert.Equal((6, 70f), (mode.round, TargetBody.ins.GetDistance()));
        Assert.Equal(new[] { 5, 5 }, mode.totalScores);
        mode.HitTarget(5);
        Assert.True(mode.DoNextShoot());
        mode.HitTarget(5);
        Assert.False(mode.DoNextShoot());
        Assert.True(GameMgr.ins.gameOver);
        run.Type("frames 10");
        Assert.True(Find("PKGameSettleView(Clone)/Draw1") && Find("PKGameSettleView(Clone)/Draw2"));
        Assert.Equal("6", Archery.Text<UnityEngine.UI.Text>("Score2/Text").text);
        run.AssertNoErrors();
    }

    // A shot clock that runs out (20 s) counts as a miss and, after the timeout notice, passes the turn.
    [Fact]
    public void LocalPK_ShotClockRunningOutCountsAMissAndPassesTheTurn()
    {
        using var run = new PlayerRun();
        GlobalData.pkMatchType = PKMatchType.LocalPK;
        run.SignIn("clock01");
        var mode = (PKGameMode)run.Enter("Game", 2).gameMode;
        run.Until(() => ArmBow.ins.IsCanShoot());
        EngineHost.RunFrames(19 * 60);
        Assert.Equal(0, mode.currentPlayerIndex);
        run.Until(() => mode.currentPlayerIndex == 1);
        Assert.Equal(new[] { 0f, 0f }, mode.currentScores);
        run.Until(() => ArmBow.ins.IsCanShoot());
        Assert.InRange(mode.singleShootReadyTime, 19.9f, 20f);
        run.AssertNoErrors();
    }

    // The HUD's recentre button with the bow turned off the target: the countdown shows the seconds of the settings'
    // calibration time (10) counting down, then the aim is back on the target's centre.
    [Fact]
    public void RecentreButton_CountsDownThenTheAimIsBackOnTheCentre()
    {
        using var run = new PlayerRun();
        run.SignInWithBow("recentre01");
        run.Enter("Game", 1);
        run.Until(() => Find("Layout/Item(Clone)"));
        run.Type("click Layout/Item(Clone)");
        Transform centre = TargetBody.ins.transform.Find("CenterPoint");
        Vector2 middle = new Vector2(EngineHost.ScreenWidth, EngineHost.ScreenHeight) / 2;
        float OffMiddle() => Vector2.Distance(middle, Camera.main.WorldToScreenPoint(centre.position));
        run.Aim(centre.position + new Vector3(3, 2, 0));
        Assert.True(OffMiddle() > 100);
        string tip = TextAutoLanguage2.GetTextByKey("auto-reset-view_tip");
        run.Type("click GameAssistUI/Button4");
        Assert.Equal(string.Format(tip, 10), Archery.Text<UnityEngine.UI.Text>("FrameTip/Text").text);
        run.Type("frames 120");
        Assert.Equal(string.Format(tip, 8), Archery.Text<UnityEngine.UI.Text>("FrameTip/Text").text);
        run.Until(() => !AutoResetView.ins);
        Assert.True(OffMiddle() < 1);
        run.AssertNoErrors();
    }
}
