using UnityEngine;
using Xunit;
using static ShotSimulator.Tests.GameScenes;

namespace ShotSimulator.Tests;

/// <summary>Scene GameChallenge: the hunts GameMgr builds from gameType 3 (rabbit), 4 (pheasant), 5 (wolf) and 6 (rabbit, local PK).</summary>
public class HuntTests : IClassFixture<GameServerFixture>, IDisposable
{
    readonly Engine engine = new();
    readonly UserPlayer player;
    public HuntTests(GameServerFixture server)
    {
        player = SignIn();
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Leave(player);
        engine.Dispose();
    }

    static Rabbit LiveRabbit() => Rabbit.rabbitSet.First(r => r.hp > 0);

    // Shoots and waits until the shot is played out: the bow is drawn again, or the game is over.
    static void ShootAndWait(Vector3 point)
    {
        Shoot(point);
        Assert.True(RunUntil(() => GameMgr.ins.gameOver || ArmBow.ins.IsCanShoot()), ErrorText);
    }

    static Transform SettleView => GameMgr.ins.transform.Find("HunterGameSettleView");

    // Solo rabbit hunt, level 1 (two rabbits of 1 hp, 4 arrows): a head shot kills, the next rabbit
    // comes, and clearing the field wins, saving the level pass and offering the next level.
    [Fact]
    public void RabbitHunt_HeadShotsKillBothRabbits_WinSavesTheLevelPass()
    {
        var mode = Assert.IsType<RabbitHuntGameMode>(Load("GameChallenge", 3, HuntGround).gameMode);
        EngineHost.RunFrames(2);
        EngineHost.ClickObject(GameMgr.ins.transform.Find("HuntGameSelectLevelView/Level1").gameObject);
        Assert.Equal((2, 4), (mode.animalCount, mode.arrowCount));

        ShootAndWait(Part(LiveRabbit(), "Head"));
        Assert.Equal((1, 3), (mode.animalCount, mode.arrowCount));
        ShootAndWait(Part(LiveRabbit(), "Head"));

        Assert.True(GameMgr.ins.gameOver);
        EngineHost.RunFrames(2);
        Assert.True(SettleView.gameObject.activeSelf);
        Assert.False(SettleView.Find("Fail").gameObject.activeSelf);
        Assert.True(SettleView.Find("Btns/Btn2").gameObject.activeSelf);
        Assert.Equal(1, LoginMgr.myUserInfo.GetChallengeLevelPass(3));

        // Next level reloads the scene straight into level 2 (two rabbits of 2 hp, 8 arrows).
        EngineHost.ClickObject(SettleView.Find("Btns/Btn2").gameObject);
        EngineHost.RunFrames(2);
        var next = (ChallengeGameMode)GameMgr.ins.gameMode;
        Assert.Equal((2, 2, 8), (next.currentlevel, next.animalCount, next.arrowCount));
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // The level picker holds the clock; level 1 gives 40 s. Running out loses: no pass, no next level.
    [Fact]
    public void RabbitHunt_ClockRunsOut_LostWithoutPassOrNextLevel()
    {
        var mode = (ChallengeGameMode)Load("GameChallenge", 3, HuntGround).gameMode;
        EngineHost.RunFrames(120);
        Assert.Equal(60, mode.time);
        EngineHost.ClickObject(GameMgr.ins.transform.Find("HuntGameSelectLevelView/Level1").gameObject);
        Assert.Equal(40, mode.time);
        Assert.True(RunUntil(() => GameMgr.ins.gameOver, 41));
        EngineHost.RunFrames(2);
        Assert.False(SettleView.Find("Win").gameObject.activeSelf);
        Assert.False(SettleView.Find("Btns/Btn2").gameObject.activeSelf);
        Assert.Equal(0, LoginMgr.myUserInfo.GetChallengeLevelPass(3));

        // Try again replays the level just lost, without the picker.
        EngineHost.ClickObject(SettleView.Find("Btns/Btn1").gameObject);
        EngineHost.RunFrames(2);
        var again = (ChallengeGameMode)GameMgr.ins.gameMode;
        Assert.Equal((1, 4), (again.currentlevel, again.arrowCount));
        Assert.False(GameMgr.ins.transform.Find("HuntGameSelectLevelView").gameObject.activeSelf);
        // The reloaded game played the start voice the picker would have played.
        Assert.False(AudioMgr.bNeedPlayStartAudio);
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // In train mode a solo hunt's clock stands still.
    [Fact]
    public void RabbitHunt_TrainModeStopsTheClock()
    {
        UserSettings.ins.trainMode = true;
        ChallengeGameMode.enterNextLevel = "1";
        var mode = (ChallengeGameMode)Load("GameChallenge", 3, HuntGround).gameMode;
        EngineHost.RunFrames(120);
        Assert.Equal(40, mode.time);
        Assert.False(GameMgr.ins.transform.Find("HunterGameView/TimeBG").gameObject.activeSelf);
    }

    // Two players take turns at level 5; the hurt each hit does goes to the player whose turn it is.
    [Fact]
    public void RabbitHuntLocalPK_HitsCountForThePlayerOnTurn()
    {
        GlobalData.pkMatchType = GlobalDataTemp.pkMatchType = PKMatchType.LocalPK;
        var mode = Assert.IsType<RabbitHuntGameMode_LocalPK>(Load("GameChallenge", 6, HuntGround).gameMode);
        var scores = mode.getHunterGamePlayerScoreCounter().hitScores;
        EngineHost.RunFrame();
        ShootAndWait(Part(LiveRabbit(), "Head"));
        Assert.Equal(new[] { 3, 0 }, scores);
        Assert.Equal(1, mode.GetCurrentPlayIndex());
        ShootAndWait(Part(LiveRabbit(), "Leg"));
        Assert.Equal(new[] { 3, 1 }, scores);
        Assert.Equal(0, mode.GetCurrentPlayIndex());
        Assert.Equal((4, 22), (mode.animalCount, mode.arrowCount));
        // 30 s without a shot passes the turn, and no arrow is spent.
        Assert.True(RunUntil(() => mode.GetCurrentPlayIndex() == 1, 31));
        Assert.Equal(22, mode.arrowCount);
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // Pheasant hunt, level 1 (two birds of 2 hp, 12 arrows), each bird at its own height: a wing costs
    // one hp and sends the bird off to another tree; a head shot brings it down.
    [Fact]
    public void PheasantHunt_WingHitHurtsAndSendsItOff_HeadShotKills()
    {
        ChallengeGameMode.enterNextLevel = "1";
        var mode = Assert.IsType<YejiHuntGameMode>(Load("GameChallenge", 4, HuntGround).gameMode);
        EngineHost.RunFrame();
        var birds = UnityEngine.Object.FindObjectsOfType<Yeji>();
        Assert.Equal((2, 2, 12), (birds.Length, mode.animalCount, mode.arrowCount));
        Assert.NotEqual(birds[0].flyHeight, birds[1].flyHeight);

        Shoot(Part(birds[0], "Wing"));
        Assert.True(RunUntil(() => birds[0].hp < 2), ErrorText);
        Assert.Equal((1, 1), (birds[0].hp, birds[0].onlineHandler.mirrorState));
        Assert.True(RunUntil(() => ArmBow.ins.IsCanShoot()));

        // A bird that has just settled hovers at least 2 s.
        Assert.True(RunUntil(() => birds[1].onlineHandler.mirrorState == 1));
        Assert.True(RunUntil(() => birds[1].onlineHandler.mirrorState == 0));
        ShootAndWait(Part(birds[1], "Head"));
        Assert.Equal((2, 1, 10), (birds[1].onlineHandler.mirrorState, mode.animalCount, mode.arrowCount));
        Assert.True(Errors.Count == 0, ErrorText);
    }

    // Wolf hunt, level 1 (two wolves of 5 hp, one at a time): a body shot (3) hurts, a head shot
    // kills, and with none left the next wolf comes at once.
    [Fact]
    public void WolfHunt_BodyShotHurts_HeadShotKills_TheNextWolfComes()
    {
        ChallengeGameMode.enterNextLevel = "1";
        var mode = Assert.IsType<WolfHuntGameMode>(Load("GameChallenge", 5, HuntGround).gameMode);
        EngineHost.RunFrames(2);
        var wolf = Assert.Single(Wolf.wolfSet);
        Assert.Equal((2, 5), (mode.animalCount, wolf.hp));

        ShootAndWait(Part(wolf, "Body"));
        Assert.Equal(2, wolf.hp);
        ShootAndWait(Part(wolf, "Head"));
        Assert.True(wolf.state.dead);
        Assert.Equal(1, mode.animalCount);
        EngineHost.RunFrame();
        Assert.False(Assert.Single(Wolf.wolfSet).state.dead);
        Assert.True(Errors.Count == 0, ErrorText);
    }
}
