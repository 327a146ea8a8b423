using UnityEngine;
using Xunit;
using static Player.Program;

namespace ShotSimulator.Tests;

/// <summary>Scene GameChallenge: the hunts GameMgr builds from gameType 3 (rabbit), 4 (pheasant), 5 (wolf), 6 (rabbit, local PK) and 11 (pheasant, online PK).</summary>
public class HuntTests : IClassFixture<GameServerFixture>, IDisposable
{
    public void Dispose() => Archery.Reset();

    static Rabbit LiveRabbit() => Rabbit.rabbitSet.First(r => r.hp > 0);

    /// <summary>Where to aim at an animal part.</summary>
    static Vector3 Part(Component animal, string part) => animal.transform.Find("TargetAnimalPart_" + part).position;

    static Transform SettleView => GameMgr.ins.transform.Find("HunterGameSettleView");

    // From Home's cell, alone, with the bow.
    static string Hunt(PlayerRun run, string user, string cell)
    {
        string bow = run.SignInWithBow(user);
        run.Type("click " + cell, "click btnSingle");
        // The picker's buttons take clicks from its first frame on. The animals' moves are drawn from here on, however
        // many frames the picker took to come.
        run.Until(() => Find("Level1"));
        run.Type("frames 1");
        UnityEngine.Random.InitState(7);
        return bow;
    }

    // Aims at the part and shoots; waits until the shot is played out: the bow is drawn again, or the game is over.
    static void ShootAt(PlayerRun run, string bow, Func<Vector3> part)
    {
        run.Until(() => Archery.Drawn);
        run.Aim(part());
        run.Shoot(bow);
        run.Until(() => GameMgr.ins.gameOver || !ArmBow.ins.IsCanShoot());
        run.Until(() => GameMgr.ins.gameOver || Archery.Drawn);
    }

    // Solo rabbit hunt, level 1 (two rabbits of 1 hp, 4 arrows): a head shot kills, the next rabbit comes, and
    // clearing the field wins, saving the level pass and offering the next level; home shows the play record.
    [Fact]
    public void RabbitHunt_FromHome_HeadShotsKillBothRabbits_WinSavesTheLevelPass()
    {
        using var run = new PlayerRun();
        string bow = Hunt(run, "rabbit01", "HareHunt");
        run.Type("click Level2", "click Level1");   // level 2 is locked: the picker stays
        var mode = (RabbitHuntGameMode)GameMgr.ins.gameMode;
        Assert.Equal((2, 4), (mode.animalCount, mode.arrowCount));
        ShootAt(run, bow, () => Part(LiveRabbit(), "Head"));
        Assert.Equal((1, 3), (mode.animalCount, mode.arrowCount));
        ShootAt(run, bow, () => Part(LiveRabbit(), "Head"));

        run.Until(() => SettleView.gameObject.activeSelf);
        run.Type("frames 1");
        Assert.Null(Find("HunterGameSettleView/Fail"));
        Assert.True(Find("Btns/Btn2"));
        Assert.Equal(1, LoginMgr.myUserInfo.GetChallengeLevelPass(3));
        run.Type("click Btns/Btn3", "click GameResultView(Clone)/back");
        run.Until(() => PlayerRun.Scene == "Home");
        run.AssertNoErrors();
    }

    // Solo pheasant hunt, level 1 (two birds of 2 hp, 12 arrows), each bird at its own height: a wing costs one hp and
    // sends the bird off to another tree; a head shot brings it down, and with both down the hunt is won.
    [Fact]
    public void PheasantHunt_FromHome_WingHitHurtsAndSendsItOff_HeadShotsWin()
    {
        using var run = new PlayerRun();
        string bow = Hunt(run, "pheasant01", "PheasuntHunt");
        run.Type("click Level1");
        var mode = (YejiHuntGameMode)GameMgr.ins.gameMode;
        var birds = UnityEngine.Object.FindObjectsOfType<Yeji>();
        Assert.Equal((2, 2, 12), (birds.Length, mode.animalCount, mode.arrowCount));
        Assert.NotEqual(birds[0].flyHeight, birds[1].flyHeight);

        // A bird is shot while it hovers.
        Func<Vector3> hovering(Yeji bird, string part) => () =>
        {
            run.Until(() => bird.onlineHandler.mirrorState == 0);
            return Part(bird, part);
        };
        ShootAt(run, bow, hovering(birds[0], "Wing"));
        Assert.Equal(1, birds[0].hp);
        ShootAt(run, bow, hovering(birds[1], "Head"));
        Assert.Equal((2, 1), (birds[1].onlineHandler.mirrorState, mode.animalCount));
        ShootAt(run, bow, hovering(birds[0], "Head"));
        run.Until(() => SettleView.gameObject.activeSelf);
        run.Type("frames 1");
        Assert.Null(Find("HunterGameSettleView/Fail"));
        Assert.Equal(9, mode.arrowCount);
        run.AssertNoErrors();
    }

    // Solo wolf hunt, level 1 (two wolves of 5 hp, one at a time): a body shot (3) hurts, a head shot kills, the
    // next wolf comes at once, and with both dead the hunt is won.
    [Fact]
    public void WolfHunt_FromHome_BodyShotHurts_HeadShotKills_BothDeadWins()
    {
        using var run = new PlayerRun();
        string bow = Hunt(run, "wolf01", "WolfHunt");
        run.Type("click Level1");
        var mode = (WolfHuntGameMode)GameMgr.ins.gameMode;
        run.Until(() => Wolf.wolfSet.Count == 1);
        Wolf wolf = Wolf.wolfSet.Single();
        Assert.Equal((2, 5), (mode.animalCount, wolf.hp));
        // A wolf walks off the aim before the arrow comes: it is shot where it stops (for 2 s at least).
        Func<Vector3> standing(Wolf target, string part) => () =>
        {
            run.Until(() => target.state.staying && target.state.stayingTime < 1);
            return Part(target, part);
        };
        ShootAt(run, bow, standing(wolf, "Body"));
        Assert.Equal(2, wolf.hp);
        ShootAt(run, bow, standing(wolf, "Head"));
        Assert.True(wolf.state.dead);
        Wolf next = Wolf.wolfSet.Single(w => !w.state.dead);
        ShootAt(run, bow, standing(next, "Head"));
        run.Until(() => SettleView.gameObject.activeSelf);
        run.Type("frames 1");
        Assert.Null(Find("HunterGameSettleView/Fail"));
        run.AssertNoErrors();
    }

    // The pheasant hunt online between two Players on one server: the other player matches first, so it hosts the
    // birds and this one mirrors them. Turns alternate (the other shoots straight ahead, past the birds); this
    // player's hits go to the host, which brings the birds down, and with all six down both settle views show the win.
    [Fact]
    public void PheasantHuntOnline_TheHostsBirdsFallToTheOtherPlayersHits_BothWin()
    {
        using var run = new PlayerRun();
        string shots = string.Concat(Enumerable.Range(1, 40).Select(i => Archery.Shot("BluetoothLE#Hunter-E0E1E2E3E4E5") + "\nframes 90\n"));
        using var host = new Opponent("birdhost01", "BluetoothLE#Hunter-E0E1E2E3E4E5", "click RightPanel/Item (1)\nclick Game4\nclick btnMatchObj\n" + shots);
        string bow = run.SignInWithBow("birdguest01");
        LoginMgr.myUserInfo.guideFinish = ~0;
        run.Until(() => host.Said("> done: click btnMatchObj"), 60);
        run.Type("click RightPanel/Item (1)", "click Game4", "click btnMatchObj");
        run.Until(() => PlayerRun.Scene == "GameChallenge" && GlobalData.playerIndexInRoom == 1 && Find("HunterGameView_LocalPK"), 30);
        var mode = (YejiHuntGameMode_OnlinePK)GameMgr.ins.gameMode;
        while (!GameMgr.ins.gameOver)
        {
            run.Until(() => GameMgr.ins.gameOver || mode.currentPlayerIndex == 1 && Archery.Drawn, 60);
            if (GameMgr.ins.gameOver) break;
            Yeji bird = null;
            run.Until(() => (bird = UnityEngine.Object.FindObjectsOfType<Yeji>().FirstOrDefault(y => y.onlineHandler.mirrorState == 0)) != null);
            run.Aim(Part(bird, "Head"));
            run.Shoot(bow);
            run.Until(() => GameMgr.ins.gameOver || mode.currentPlayerIndex == 0, 60);
        }
        run.Until(() => SettleView.gameObject.activeSelf);
        run.Type("frames 1");
        Assert.Null(Find("HunterGameSettleView/Fail"));
        Assert.Equal(0, mode.animalCount);
        Assert.Equal(12, mode.getHunterGamePlayerScoreCounter().hitScores[1]);
        run.AssertNoErrors();
    }

    // The level picker holds the clock; level 1 gives 40 s. Running out loses: no pass, no next level; try again replays
    // the level just lost, without the picker.
    [Fact]
    public void RabbitHunt_ClockRunsOut_LostWithoutPassOrNextLevel()
    {
        using var run = new PlayerRun();
        run.SignIn("late01");
        var mode = (ChallengeGameMode)run.Enter("GameChallenge", 3).gameMode;
        EngineHost.RunFrames(120);
        Assert.Equal(60, mode.time);
        run.Type("click Level1");
        Assert.Equal(40, mode.time);
        EngineHost.RunFrames(41 * 60);
        Assert.True(GameMgr.ins.gameOver);
        run.Type("frames 2");
        Assert.Null(Find("HunterGameSettleView/Win"));
        Assert.Null(Find("Btns/Btn2"));
        Assert.Equal(0, LoginMgr.myUserInfo.GetChallengeLevelPass(3));

        run.Type("click Btns/Btn1", "frames 2");
        var again = (ChallengeGameMode)GameMgr.ins.gameMode;
        Assert.Equal((1, 4), (again.currentlevel, again.arrowCount));
        Assert.Null(Find("HuntGameSelectLevelView"));
        // The reloaded game played the start voice the picker would have played.
        Assert.False(AudioMgr.bNeedPlayStartAudio);
        run.AssertNoErrors();
    }

    // A wolf's bite near the hunter hurts him, reddens the screen and blurs the view; the next bite, after the red has
    // faded and its overlay is hidden again, does the same.
    [Fact]
    public void WolfHunt_EachBiteHurtsAndReddensTheScreenAgain()
    {
        using var run = new PlayerRun();
        run.SignIn("bitten01");
        ChallengeGameMode.enterNextLevel = "1";
        var mode = (WolfHuntGameMode)run.Enter("GameChallenge", 5).gameMode;
        run.Until(() => Wolf.wolfSet.Count == 1);
        // The wolf stands by the hunter, held from biting on its own.
        Wolf wolf = Wolf.wolfSet.Single();
        wolf.enabled = false;
        wolf.transform.position = new Vector3(0, 0, 2);
        foreach (int hp in new[] { 18, 16 })
        {
            mode.OnAttacked(wolf, 2);
            run.Type("frames 10");
            Assert.Equal(hp, mode.hp);
            Assert.True(Find("ScreenInjured/Image"));
            run.Type("frames 90");
            Assert.Null(Find("ScreenInjured"));
        }
        run.AssertNoErrors();
    }

    // In train mode a solo hunt's clock stands still.
    [Fact]
    public void RabbitHunt_TrainModeStopsTheClock()
    {
        using var run = new PlayerRun();
        UserSettings.ins.trainMode = true;
        ChallengeGameMode.enterNextLevel = "1";
        run.SignIn("train01");
        var mode = (ChallengeGameMode)run.Enter("GameChallenge", 3).gameMode;
        EngineHost.RunFrames(120);
        Assert.Equal(40, mode.time);
        Assert.Null(Find("HunterGameView/TimeBG"));
    }

    // Two players take turns at level 5; the hurt each hit does goes to the player whose turn it is, and 30 s without a
    // shot passes the turn without spending an arrow.
    [Fact]
    public void RabbitHuntLocalPK_HitsCountForThePlayerOnTurn()
    {
        using var run = new PlayerRun();
        GlobalData.pkMatchType = PKMatchType.LocalPK;
        UnityEngine.Random.InitState(7);
        string bow = run.SignInWithBow("pair01");
        var mode = (RabbitHuntGameMode_LocalPK)run.Enter("GameChallenge", 6).gameMode;
        var scores = mode.getHunterGamePlayerScoreCounter().hitScores;
        ShootAt(run, bow, () => Part(LiveRabbit(), "Head"));
        ShootAt(run, bow, () => Part(LiveRabbit(), "Leg"));
        Assert.Equal(new[] { 3, 1 }, scores);
        Assert.Equal(0, mode.GetCurrentPlayIndex());
        Assert.Equal((4, 22), (mode.animalCount, mode.arrowCount));
        run.Until(() => mode.GetCurrentPlayIndex() == 1);
        Assert.Equal(22, mode.arrowCount);
        run.AssertNoErrors();
    }
}
