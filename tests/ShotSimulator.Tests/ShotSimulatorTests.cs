using ProjectBase.Event;
using ShotSimulator.Event;
using ShotSimulator.Screen;
using ShotSimulator.Target;
using ShotSimulator.Train;
using ShotSimulator.Train.Info;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

namespace ShotSimulator.Tests;

public class ShotSimulatorTests : IClassFixture<GameServerFixture>
{
    static readonly List<string> Errors = new();

    static ShotSimulatorTests()
    {
        Application.logMessageReceived += (text, stack, type) =>
        {
            if (type == LogType.Exception || type == LogType.Error) Errors.Add(text + "\n" + stack);
        };
    }

    // ShotSimulatorScene with Main, the UI layers and the virtual mouse; the drill list is open.
    static TrainTaskLoader Open()
    {
        Errors.Clear();
        EventCenter.GetInstance().Reset();
        Player.Scenes.Register();
        UnityEngine.Random.InitState(9);
        EngineHost.LoadScene("ShotSimulatorScene");
        EngineHost.RunFrames(2);
        return TrainTaskLoader.GetInstance();
    }

    // Chooses a drill on Standard as TrainTaskDetailUIView does and waits out the countdown.
    static BaseTrainHandle Start(TrainTaskLoader loader, string drill)
    {
        loader.PrepareTrain(loader.TrainInfos.Single(i => i.name == drill), DifficultyType.Standard);
        for (int i = 0; i < 600 && !(loader.CurTrainHandle?.IsRunning ?? false); i++) EngineHost.RunFrame();
        Assert.True(loader.CurTrainHandle.IsRunning, string.Join("\n", Errors));
        return loader.CurTrainHandle;
    }

    // Puts the infrared cursor on a world point (or off every target) and fires with the mouse.
    static void Shoot(Vector3? at)
    {
        VirtualMouse.GetInstance().screenPos = at.HasValue ? (Vector2)Camera.main.WorldToScreenPoint(at.Value) : new Vector2(2, 2);
        EngineHost.RunFrame();
        EngineHost.Click(0);
        EngineHost.RunFrames(2);
    }

    static double Metric(BaseTrainHandle handle, MetricsType type) => handle.GetTrainResultData().GetMetrics(type).value;

    // From Home on the gun tab: the drill list's first drill, started on Standard; one left-button shot, with the infrared
    // cursor on a target or off every target; the drill runs out and settles, and its score goes up to the board, which
    // the settlement lists. Gives the drill's name key.
    static string Drill(string user, bool hit)
    {
        using var run = new PlayerRun();
        run.SignIn(user);
        run.Type("click Gun", "click ShotSimulator");
        run.Until(() => PlayerRun.Scene == "ShotSimulatorScene" && Player.Program.Find("m_ItemButton"));
        run.Type("click m_ItemButton", "click startButton");
        var loader = TrainTaskLoader.GetInstance();
        run.Until(() => loader.CurTrainHandle?.IsRunning ?? false);
        var target = UnityEngine.Object.FindObjectOfType<BaseShotTarget>();
        VirtualMouse.GetInstance().screenPos = hit ? (Vector2)Camera.main.WorldToScreenPoint(target.GetComponentInChildren<Collider>().transform.position) : new Vector2(2, 2);
        run.Type("frames 1", "key Mouse0", "frames 2");
        run.Until(() => Player.Program.Find("rankViewContent/SettlementRankingItem(Clone)"));
        run.AssertNoErrors();
        return loader.CurTrainHandle.TrainInfo.detail.nameID;
    }

    static string[] Board() => Enumerable.Range(0, 2).Select(i => Player.Program.Find("RankingUIView(Clone)/rankViewContent").transform.GetChild(i))
        .Select(row => row.Find("userNameText").GetComponent<UnityEngine.UI.Text>().text + " " + row.Find("scoreText").GetComponent<UnityEngine.UI.Text>().text).ToArray();

    // Two players' drills make the drill's leaderboard, this week's and this month's: both rows, ranked by score; the
    // board of a mode they didn't play is empty.
    [Fact]
    public void TwoPlayersDrillsMakeTheLeaderboardUnderItsFilters()
    {
        string drill = Drill("sim01", true);
        Drill("sim02", false);
        using var run = new PlayerRun();
        run.SignIn("sim01");
        run.Type("click Gun", "click ShotSimulator");
        run.Until(() => PlayerRun.Scene == "ShotSimulatorScene" && Player.Program.Find("rankingButton"));
        run.Type("click rankingButton", "set TrainTaskFilter/" + drill + " true");
        run.Until(() => Player.Program.Find("RankingUIView(Clone)/rankViewContent").transform.childCount == 2);
        string[] week = Board();
        run.Type("set TimeFilter/rank_time_month true", "frames 1");
        run.Until(() => Player.Program.Find("RankingUIView(Clone)/rankViewContent").transform.childCount == 2);
        Assert.Equal(week, Board());
        Assert.StartsWith("sim01 ", week[0]);
        Assert.StartsWith("sim02 ", week[1]);
        // Nobody has played the drill in tactical mode: that board is empty.
        run.Type("set ModeFilter/train_mode_tactical true");
        run.Until(() => Player.Program.Find("RankingUIView(Clone)/rankViewContent").transform.childCount == 0);
        Assert.Null(Player.Program.Find("RankingUIView(Clone)/selfRankingItem"));
        run.AssertNoErrors();
    }

    [Fact]
    public void EveryDrillAssetStartsItsHandleWithTheDevicesFirearm()
    {
        using var engine = new Engine();
        var loader = Open();
        Assert.Equal(19, loader.TrainInfos.Length);
        Assert.Equal(FirearmDeviceType.M9, loader.CurFirearmData.firearmDeviceType);
        foreach (var info in loader.TrainInfos)
        {
            var handle = Start(loader, info.name);
            Assert.Equal(info.trainHandleClassName, handle.GetType().FullName);
            Assert.Same(loader.CurFirearmData, handle.FirearmData);
            Shoot(null);
            loader.FinishTrain();
            EngineHost.RunFrame();
            Assert.True(Errors.Count == 0, info.name + ": " + string.Join("\n", Errors));
        }
    }

    [Fact]
    public void GridShotScoresHitsAndMissesThroughTheRaycastAndReportsItsMetrics()
    {
        using var engine = new Engine();
        var loader = Open();
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(new UnityEngine.Localization.LocaleIdentifier("en"));
        ScreenEffectManager.GetInstance().SetTargetColorIndex(1);
        var handle = Start(loader, "GridShotTrainInfo");
        var targets = UnityEngine.Object.FindObjectsOfType<SphereShotTarget>();
        Assert.Equal(3, targets.Length);
        Assert.All(targets, t => Assert.Equal(Color.cyan, t.GetComponentInChildren<MeshRenderer>().material.color));

        Shoot(targets[0].transform.position);              // 10 + best hit 5 within 0.8 s of the start
        Assert.False(targets[0]);
        Assert.Equal(15, Metric(handle, MetricsType.Score));
        Shoot(null);                                        // a miss costs ceil(10 x 0.5)
        Assert.Equal(10, Metric(handle, MetricsType.Score));
        Assert.Equal(0.5, Metric(handle, MetricsType.Precision));
        Assert.Equal(Train.Info.ValueType.Percentage, handle.GetTrainResultData().GetMetrics(MetricsType.Precision).valueType);

        loader.SetContinueOrPauseTrain(true);               // paused: shots are dropped, the clock stops
        float left = handle.m_TaskTimer.remainingTime;
        Shoot(targets[1].transform.position);
        Assert.True(targets[1]);
        Assert.Equal(left, handle.m_TaskTimer.remainingTime);
        loader.SetContinueOrPauseTrain(false);
        // The drill's pause menu pauses and continues, again and again.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(Player.Program.Run("click pauseButton") && handle.IsPause);
            Assert.True(Player.Program.Run("click continueButton") && !handle.IsPause);
        }

        EngineHost.RunFrames(60 * 60);
        Assert.True(handle.IsComplete, string.Join("\n", Errors));
        Assert.Equal(1, Metric(handle, MetricsType.KillTotal));
        Assert.Equal(4, Metric(handle, MetricsType.Target));     // the 3 first spheres and the one that replaced the hit
        Assert.Equal(60, Metric(handle, MetricsType.TimeToKill));
        Assert.Equal(0.02, Metric(handle, MetricsType.Kill_Sec));
        Assert.Equal(10, Metric(handle, MetricsType.Score));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SphereShotTarget>());

        // The settlement screen: a row and a radar label per metric, named from the string table.
        var settlement = (UI.TrainSettlementUIView)ProjectBase.UI.UIManager.GetInstance().GetOnShowUIView("TrainSettlementUIView");
        int count = handle.GetTrainResultData().metricsDic.Count;
        Assert.Equal(count, settlement.m_MetricsDataItemConetnt.childCount);
        var row = settlement.m_MetricsDataItemConetnt.GetChild(0);
        Assert.Equal("Score", row.Find("MetricsTypeText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("10", row.Find("ValueText").GetComponent<UnityEngine.UI.Text>().text);
        var labels = settlement.radar.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToList();
        Assert.Contains($"<color=#F2E9B3>Precision</color>\n{0.5:P0}", labels);
        Assert.Equal(count, labels.Count(l => l.StartsWith("<color=")));
    }

    // Motion target: the fixed first target's kill scores the fixed base; a miss while the moving one is shown costs
    // half the moving base.
    [Fact]
    public void MotionTargetDrillScoresByTheShownTargetsKind()
    {
        using var engine = new Engine();
        var handle = Start(Open(), "MotionTargetShotTrainInfo");
        Shoot(UnityEngine.Object.FindObjectOfType<SphereShotTarget>().transform.position);   // 10 + best hit 5
        Assert.Equal(15, Metric(handle, MetricsType.Score));
        Shoot(null);                                                                          // ceil(20 x 0.5)
        Assert.Equal(5, Metric(handle, MetricsType.Score));
    }

    // The Reaction list names its drills (in the game's language), each chosen by its place. EnemyTide: the
    // humanoid roams, a body hit takes a health, a head hit fells it, a kill. Mozambique: a head first doesn't count,
    // body, body, head do and the target breaks, a kill in the asked order. Each settles with a score and the precision
    // a miss lowered.
    [Fact]
    public void HumanoidDrillsChosenFromTheListScoreHitsOnTheirParts()
    {
        using var run = new PlayerRun();
        run.SignIn("sim03");
        run.Type("click Gun", "click ShotSimulator");
        run.Until(() => PlayerRun.Scene == "ShotSimulatorScene" && Player.Program.Find("m_ItemButton"));
        var loader = TrainTaskLoader.GetInstance();
        BaseTrainHandle Play(int place)
        {
            run.Type($"click m_ItemButton#{place}", "click startButton");
            run.Until(() => loader.CurTrainHandle?.IsRunning ?? false);
            return loader.CurTrainHandle;
        }
        BaseTrainHandle Settle(BaseTrainHandle handle)
        {
            run.Until(() => handle.IsComplete && Player.Program.Find("rankViewContent/SettlementRankingItem(Clone)"), 120);
            Assert.True(Metric(handle, MetricsType.Score) > 0);
            Assert.Equal(1, Metric(handle, MetricsType.KillTotal));
            return handle;
        }

        run.Type("set reactionToggle true");
        Assert.Equal(new[] { "enemy_tide", "grid", "mozambique" }.Select(n => LocalizationSettings.StringDatabase.GetTableEntry("LanguagesTable", "train_name_" + n + "_shot").Entry.GetLocalizedString()), Enumerable.Range(1, 3).Select(i => Player.Program.Find("NameText#" + i).GetComponent<UnityEngine.UI.Text>().text));
        var handle = Play(1);
        Assert.IsType<EnemyTideShotTrainHandle>(handle);
        var humanoid = UnityEngine.Object.FindObjectOfType<AIHumanoidShotTarget>();
        Vector3 from = humanoid.transform.position;
        run.Type("frames 30");
        Assert.NotEqual(from, humanoid.transform.position);
        Shoot(humanoid.transform.Find("Body").position);
        Assert.Equal(2, humanoid.Health);
        Shoot(null);
        Shoot(humanoid.transform.Find("Head").position);
        Assert.False(humanoid);
        Assert.Equal(0.67, Metric(Settle(handle), MetricsType.Precision));
        Assert.Equal(1, Metric(handle, MetricsType.Headshots));

        run.Type("click TrainSettlementUIView(Clone)/backButton");
        handle = Play(3);
        var target = UnityEngine.Object.FindObjectOfType<MozambiqueHumanoidShotTarget>();
        var fragment = target.brokenFragment;
        Shoot(target.transform.Find("Head").position);
        Assert.Equal(3, target.Health);
        Shoot(null);
        Shoot(target.transform.Find("Chest").position);
        Shoot(target.transform.Find("Belly").position);
        Assert.Equal(1, target.Health);
        Shoot(target.transform.Find("Head").position);
        Assert.False(target);
        Assert.True(fragment.activeInHierarchy && fragment.transform.parent == null);  // its pieces thrown out
        Assert.Equal(0.8, Metric(Settle(handle), MetricsType.Precision));
        Assert.Equal(1, Metric(handle, MetricsType.VisualMemory));
        run.AssertNoErrors();
    }

    [Fact]
    public void ReloadDrillSpendsTheMagazineAndTimesTheReload()
    {
        using var engine = new Engine();
        var loader = Open();
        var bullets = new List<int>();
        var magazine = new List<MagazineStateEventData>();
        int empty = 0, unchambered = 0;
        EventCenter.GetInstance().RegisterEvent("OnBulletNumsChanged", e => bullets.Add(((BulletNumsEventData)e).magazineBulletNums));
        EventCenter.GetInstance().RegisterEvent("OnMagazineStateChanged", e => magazine.Add((MagazineStateEventData)e));
        EventCenter.GetInstance().RegisterEvent("OnShootWitchEmptyBullets", e => empty++);
        EventCenter.GetInstance().RegisterEvent("OnShootWitchChamberEmpty", e => unchambered++);
        var handle = Start(loader, "ReloadShotTrainInfo");
        Assert.Equal(new[] { 15 }, bullets);                // the M9's magazine, chambered
        Assert.True(handle.IsChambered);

        for (int i = 0; i < 16; i++) Shoot(null);           // 15 rounds, then an empty click
        Assert.Equal(Enumerable.Range(0, 16).Reverse(), bullets);
        Assert.Equal(1, empty);
        Assert.False(handle.IsChambered);

        EngineHost.PressKey(KeyCode.S);                      // magazine out, 1.5 s, magazine in
        EngineHost.RunFrames(90);
        EngineHost.PressKey(KeyCode.R);
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { MagazineState.Separation, MagazineState.ReLoad }, magazine.Select(m => m.state));
        Assert.Equal(1.5, magazine[1].reloadedTime, 1);
        Assert.Equal(15, handle.MagazineBulletNums);

        Shoot(null);                                        // still needs the slide
        Assert.Equal(1, unchambered);
        EngineHost.PressKey(KeyCode.C);
        EngineHost.RunFrames(2);
        Shoot(null);
        Assert.Equal(14, handle.MagazineBulletNums);

        EngineHost.RunFrames(60 * 60);
        Assert.True(handle.IsComplete);
        Assert.Equal(1.5, Metric(handle, MetricsType.ReloadTime), 1);
    }

    [Fact]
    public void ObserveDrillEndsWhenItsTargetCountRunsOut()
    {
        using var engine = new Engine();
        var loader = Open();
        var left = new List<int>();
        EventCenter.GetInstance().RegisterEvent("OnExecutingTrainDataUpdated", e => left.Add(((ExecutingTrainEventData)e).currentNumber));
        var handle = Start(loader, "ObserveShotTrainInfo");  // 20 targets, each left to time out
        for (int i = 0; i < 60 * 200 && !handle.IsComplete; i++) EngineHost.RunFrame();
        Assert.True(handle.IsComplete);
        Assert.Equal(Enumerable.Range(0, 21).Reverse(), left);
        Assert.Equal(3, Metric(handle, MetricsType.ReactionTime));   // each target missed counts its whole 3 s
    }

    [Fact]
    public void SphereTargetLosesHealthPerClickOrPerSecondOfHoverAndFollowsItsPath()
    {
        using var engine = new Engine();
        var target = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget")).GetComponent<SphereShotTarget>();
        var color = target.GetComponentInChildren<MeshRenderer>().material;
        target.IsRunning = true;
        target.Init(3, ReduceHealthTriggerType.OnClick, true, ReduceHealthType.Per, MotionType.None, Vector3.one);
        target.OnEnter();
        Assert.Equal(target.onHoveringColor, color.color);
        target.OnHovering();
        target.OnClick();
        Assert.Equal(2, target.CurHealth);
        Assert.Equal(target.onClickColor, color.color);
        target.OnExit();
        Assert.Equal(target.defaultColor, color.color);

        var path = new List<Vector3> { new(1, 0, 0), new(2, 0, 0), new(3, 0, 0) };
        target.Init(2, ReduceHealthTriggerType.OnHovering, true, ReduceHealthType.Time, MotionType.Foreach, Vector3.zero, path, 6f);
        for (int i = 0; i < 60; i++)                        // one second on it: 6 units along 0→1→2→3→1→2
        {
            EngineHost.RunFrame();
            target.OnHovering();
        }
        Assert.Equal(1, target.CurHealth, 3);
        Assert.Equal(new Vector3(2, 0, 0), target.transform.position);
        Assert.Equal(2, target.curTargetPosIndex);

        target.curTargetPosIndex = 0;
        target.Init(1, ReduceHealthTriggerType.OnClick, true, ReduceHealthType.Per, MotionType.PingPong, Vector3.zero, path, 6f);
        EngineHost.RunFrames(60);                           // 0→1→2→3→2→1→2
        Assert.Equal(new Vector3(2, 0, 0), target.transform.position);
        target.IsRunning = false;                           // a stopped target stands and takes no hits
        EngineHost.RunFrames(10);
        target.OnClick();
        Assert.Equal(new Vector3(2, 0, 0), target.transform.position);
        Assert.Equal(1, target.CurHealth);
    }

    [Fact]
    public void SettlementRadarRatesAMetricAcrossItsStages()
    {
        var timeToKill = new List<float> { 5, 3, 2, 1, 0.5f };   // GridShot's stages: lower is better
        Assert.Equal(0.375f, new GraphData("", 2.5f, timeToKill).Rate, 4);
        Assert.Equal(1f, new GraphData("", 0.1f, timeToKill).Rate, 4);
        Assert.Equal(0f, new GraphData("", float.PositiveInfinity, timeToKill).Rate);
        Assert.Equal(0f, new GraphData("", 1, new List<float> { 0 }).Rate);
    }
}
