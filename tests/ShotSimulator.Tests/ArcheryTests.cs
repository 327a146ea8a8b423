using UnityEngine;
using Xunit;
using static ShotSimulator.Tests.GameScenes;

namespace ShotSimulator.Tests;

/// <summary>Scene Game (the time-limit game and the local PK, built by GameMgr) and the split screen of GameDouble.</summary>
public class ArcheryTests : IClassFixture<GameServerFixture>, IDisposable
{
    readonly Engine engine = new();
    readonly UserPlayer player;
    public ArcheryTests(GameServerFixture server) => player = SignIn();
    public void Dispose()
    {
        Leave(player);
        engine.Dispose();
    }

    [Fact]
    public void TimeLimitGame_ArrowScoresByDistanceFromCentre_ClockEndsTheGame()
    {
        var mode = Assert.IsType<TimeLimitGameMode>(Load("Game", 1, TargetFace).gameMode);
        EngineHost.RunFrames(120);
        // The distance picker holds the game paused.
        Assert.Equal("01 : 00", mode.GetTimeStr());
        EngineHost.ClickObject(TimeLimitGameDistanceSelectView.ins.transform.Find("Layout").GetChild(1).gameObject);
        Assert.Equal(20, TargetBody.ins.GetDistance());
        Assert.True(TargetView.ins.gameObject.activeSelf);

        Shoot(TargetBody.ins.transform.position + new Vector3(0.3f, 0, 0));
        Assert.True(RunUntil(() => mode.score > 0), ErrorText);
        Assert.InRange(mode.score, 4.8f, 5f);
        // Off the face scores nothing, never less.
        float score = mode.score;
        Shoot(TargetBody.ins.transform.position + new Vector3(0.9f, 0, 0));
        Assert.True(RunUntil(() => Arrow.arrowSet.Count == 2 && ArmBow.ins.IsCanShoot()), ErrorText);
        Assert.Equal(score, mode.score);

        Assert.True(RunUntil(() => GameMgr.ins.gameOver, 65));
        Assert.Equal(new object[] { 0, mode.score }, mode.Settle());
        Assert.Equal(mode.score, LoginMgr.myUserInfo.timeLimitGameScores["20"]);
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // The device guide's trial game has no distance picker, for that game only. Pausers don't undo
    // each other: the clock stands while any locker is held.
    [Fact]
    public void TrialGameSkipsThePicker_PauseLockersHoldTheClockUntilTheLastGoes()
    {
        GameMgr.bShowDistance = false;
        var mode = (TimeLimitGameMode)Load("Game", 1, TargetFace).gameMode;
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
        Engine.Empty();
        EngineHost.RunFrame();
        Assert.True(GameMgr.bShowDistance);
    }

    // The HUD's back button ends the game: the play record (time, shots) goes to the server and shows
    // in the result view, whose back button goes Home.
    [Fact]
    public void LeavingAGame_UploadsThePlayRecord_ShowsItThenGoesHome()
    {
        EngineHost.RegisterScene("Home", () => { });
        Load("Game", 1, TargetFace);
        EngineHost.RunFrames(10 * 60);
        GameMgr.ins.userGameAnalyse.onShootEvent();
        EngineHost.ClickObject(GameAssistUI.ins.transform.Find("Button0").gameObject);
        var view = UnityEngine.Object.FindObjectOfType<GameResultView>();
        Assert.Equal("10", view.transform.Find("second").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("1", view.transform.Find("shootCount").GetComponent<UnityEngine.UI.Text>().text);
        Newtonsoft.Json.Linq.JArray plays = null;
        player.call("UserGameAnalyseComp.getUserGamePlayTime", null, (Action<Newtonsoft.Json.Linq.JArray>)(r => plays = r));
        AccountTests.Until(() => plays != null);
        Assert.Equal(10, (int)Assert.Single(plays)["totalDuration"]);

        view.OnClick_Back();
        EngineHost.RunFrame();
        Assert.Equal("Home", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // Stars are whole tens of points; the best score is kept per distance and replaced only when beaten.
    [Fact]
    public void TimeLimitSettle_StarsPerTenPoints_BestPerDistanceKeptUnlessBeaten()
    {
        var mode = (TimeLimitGameMode)Load("Game", 1, TargetFace).gameMode;
        TimeLimitGameMode.distance = 50;
        LoginMgr.myUserInfo.timeLimitGameScores["50"] = 30;
        mode.score = 27.5f;
        Assert.Equal(new object[] { 2, 27.5f }, mode.Settle());
        Assert.Equal(30, LoginMgr.myUserInfo.timeLimitGameScores["50"]);
        mode.score = 31;
        Assert.Equal(new object[] { 3, 31f }, mode.Settle());
        Assert.Equal(31, LoginMgr.myUserInfo.timeLimitGameScores["50"]);
    }

    // Two players on one bow: 3 arrows each a round, the one behind shoots first; a round won is 2
    // points, and 6 with a lead wins. Player 1 hits the centre (10), player 2 half way out (5).
    [Fact]
    public void LocalPK_PlayersAlternate_TheFirstToSixPointsWins()
    {
        GlobalData.pkMatchType = GlobalDataTemp.pkMatchType = PKMatchType.LocalPK;
        var mode = Assert.IsType<PKGameMode>(Load("Game", 2, TargetFace).gameMode);
        string shooters = "";
        while (!GameMgr.ins.gameOver)
        {
            int shooter = mode.currentPlayerIndex;
            shooters += shooter;
            Shoot(TargetBody.ins.transform.position + new Vector3(0.3f * shooter, 0, 0));
            // The next turn clears the arrows.
            Assert.True(RunUntil(() => GameMgr.ins.gameOver || Arrow.arrowSet.Count == 0), ErrorText);
        }
        Assert.Equal("010101" + "101010" + "101010", shooters);
        Assert.Equal(new[] { 6, 0 }, mode.totalScores);
        Assert.Equal(30, TargetBody.ins.GetDistance());
        Assert.Equal(new[] { "胜利", "失败" }, mode.Settle());
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // Five drawn rounds (1 point each) bring a sixth round of one arrow each; drawn again, the game
    // is a draw. The shots are scored as the arrows report them.
    [Fact]
    public void LocalPK_TiedAfterFiveRounds_OneArrowTieBreak_ThenADraw()
    {
        GlobalData.pkMatchType = GlobalDataTemp.pkMatchType = PKMatchType.LocalPK;
        var mode = (PKGameMode)Load("Game", 2, TargetFace).gameMode;
        EngineHost.RunFrame();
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
        Assert.Equal(new[] { "平局", "平局" }, mode.Settle());
        EngineHost.RunFrames(10);
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // A shot clock that runs out (20 s) counts as a miss and, after the timeout notice, passes the turn.
    [Fact]
    public void LocalPK_ShotClockRunningOutCountsAMissAndPassesTheTurn()
    {
        GlobalData.pkMatchType = GlobalDataTemp.pkMatchType = PKMatchType.LocalPK;
        var mode = (PKGameMode)Load("Game", 2, TargetFace).gameMode;
        Assert.True(RunUntil(() => ArmBow.ins.IsCanShoot()));
        EngineHost.RunFrames(19 * 60);
        Assert.Equal(0, mode.currentPlayerIndex);
        Assert.True(RunUntil(() => mode.currentPlayerIndex == 1, 4));
        Assert.Equal(new[] { 0f, 0f }, mode.currentScores);
        Assert.True(RunUntil(() => ArmBow.ins.IsCanShoot()));
        Assert.InRange(mode.singleShootReadyTime, 19.9f, 20f);
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // Split screen (scene GameDouble): both players shoot at once at their own faces for 60 s; each
    // hit scores to its shooter and the settle view names the winner.
    [Fact]
    public void SplitScreen_BothPlayersScoreOnTheirOwnFaces_TheClockEndsWithAWinner()
    {
        var gc = LoadDouble();
        EngineHost.RunFrame();
        EngineHost.ClickObject(gc.transform.Find("DistanceSelectView/Layout").GetChild(2).gameObject);
        var faces = UnityEngine.Object.FindObjectsOfType<TargetBodyNew>().OrderBy(t => t.transform.position.x).ToArray();
        Assert.True(faces.All(f => f.GetDistance() == 30), ErrorText);
        Aim(PlayerType.FirstPlayer, faces[0].transform.position);
        Aim(PlayerType.SecondPlayer, faces[1].transform.position + new Vector3(0, 0.3f, 0));
        EngineHost.RunFrames(10);
        gc.GetArmBowDoublePlayer(PlayerType.FirstPlayer).ADS_fire();
        gc.GetArmBowDoublePlayer(PlayerType.SecondPlayer).ADS_fire();
        Assert.True(RunUntil(() => gc.scores[0] > 0 && gc.scores[1] > 0), ErrorText);
        Assert.InRange(gc.scores[0], 9.8f, 10f);
        Assert.InRange(gc.scores[1], 4.8f, 5f);

        Assert.True(RunUntil(() => gc.gameOver, 61));
        var settle = gc.transform.Find("PKGameSettleView");
        Assert.True(settle.gameObject.activeSelf);
        Assert.True(settle.Find("Win1").gameObject.activeSelf);
        Assert.False(settle.Find("Win2").gameObject.activeSelf);
        Assert.True(Errors.Count == 0, ErrorText);
    }
}
