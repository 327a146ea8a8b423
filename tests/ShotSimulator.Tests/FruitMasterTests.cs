using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

public class FruitMasterTests : IClassFixture<GameServerFixture>
{
    static void Frames(int count) => EngineHost.RunFrames(count);

    static TMPro.TextMeshProUGUI ScoreText => (TMPro.TextMeshProUGUI)Build.Get(UnityEngine.Object.FindObjectOfType<GamingManager>(), "ScoreText");

    // The infrared camera reports the aim spot at the fruit (GamingManager's handler of the report).
    static void AimAt(FruitBehavior fruit)
    {
        Vector2 at = Camera.main.WorldToScreenPoint(fruit.transform.position);
        typeof(GamingManager).GetMethod("UpdateCrossHairPosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(UnityEngine.Object.FindObjectOfType<GamingManager>(), new object[] { at, at });
    }

    // From Home: a shot leaves the start panel, the cannon fires a fruit, and a shot at it splits it and scores; the
    // stronger gravity of the fruit game ends with it.
    [Fact]
    public void AFruitShotByTheGunSplitsAndScores()
    {
        using var run = DeviceRun.Home("fruit01");
        DeviceRun.Play(run, "FruitExpert", "FruitMaster");
        DeviceRun.Shoot(run);
        run.Until(() => UnityEngine.Object.FindObjectOfType<FruitBehavior>());
        var fruit = UnityEngine.Object.FindObjectOfType<FruitBehavior>();
        run.Type("frames 30");
        AimAt(fruit);
        DeviceRun.Shoot(run);
        Assert.False(fruit);
        Assert.Equal("Scores : 10", ScoreText.text);
        // Home again, the other games' arrows fall as before.
        run.Type("click Exit_btn", "click GameResultView(Clone)/back");
        run.Until(() => PlayerRun.Scene == "Home");
        Assert.Equal(-9.81f, Physics.gravity.y);
        run.AssertNoErrors();
    }

    // With a bow, a shot leaves the start panel and the next looses an arrow (the bow's own prefab).
    [Fact]
    public void ABowLoosesAnArrow()
    {
        using var run = DeviceRun.Home("fruit03", bow: true);
        DeviceRun.Play(run, "FruitExpert", "FruitMaster");
        DeviceRun.Shoot(run);
        run.Type("frames 70");
        DeviceRun.Shoot(run);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ArrowBehavior>());
        run.AssertNoErrors();
    }

    static FruitBehavior Fruit(FruitType type) => UnityEngine.Object.FindObjectsOfType<FruitBehavior>().FirstOrDefault(f => f.GetFruitType() == type);

    static GamingManager Game => UnityEngine.Object.FindObjectOfType<GamingManager>();

    // A gun's shot at the next fruit of that type out of the cannon.
    static void ShootAt(PlayerRun run, FruitType type)
    {
        run.Until(() => Fruit(type));
        run.Type("frames 20");
        AimAt(Fruit(type));
        DeviceRun.Shoot(run);
    }

    // From Home with a gun, through the five set waves: a critical hit says so, two hits in a row show the combo, a fruit
    // let through costs a life and the hundredth point brings it back; the frozen banana slows the game under frost
    // for five seconds, and the rainbow apple's bubble splits the fruits in flight. Left while the cannon fires, the
    // result view counts every shot.
    [Fact]
    public void TheBonusFruitsFreezeAndClearTheFieldAndEachHitShowsItsText()
    {
        using var run = DeviceRun.Home("fruit04");
        DeviceRun.Play(run, "FruitExpert", "FruitMaster");
        DeviceRun.Shoot(run);
        ShootAt(run, FruitType.Normal);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CriticalTextBehavior>());
        ShootAt(run, FruitType.Normal);
        Assert.Equal("Combo × 2", UnityEngine.Object.FindObjectOfType<ComboTextBehavior>().GetComponent<TMPro.TextMeshProUGUI>().text);
        ShootAt(run, FruitType.Bomb);
        // Wave three: the first fruit goes by.
        run.Until(() => Fruit(FruitType.Normal));
        var missed = Fruit(FruitType.Normal);
        run.Until(() => !missed);
        Assert.True(((Image)Build.Get(Game, "Life_0_img")).gameObject.activeSelf);
        ShootAt(run, FruitType.Normal);
        // Wave four: the banana, shot while the last fruit is in flight, frosts it and slows the game for five seconds.
        ShootAt(run, FruitType.Normal);
        ShootAt(run, FruitType.Normal);
        ShootAt(run, FruitType.FrozenBanana);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(Camera.main.GetComponent<FrostEffect>().FrostAmount > 0);
        ShootAt(run, FruitType.Normal);
        run.Type("frames 300");
        Assert.Equal(1f, Time.timeScale);
        // Wave five: the hundredth point brings the life back; the apple's bubble splits the two fruits in flight.
        ShootAt(run, FruitType.Normal);
        ShootAt(run, FruitType.Normal);
        Assert.Equal("Scores : 100", ScoreText.text);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AddLifeTextScript>());
        Assert.False(((Image)Build.Get(Game, "Life_0_img")).gameObject.activeSelf);
        ShootAt(run, FruitType.RainbowApple);
        run.Until(() => !Fruit(FruitType.Normal));
        Assert.Equal("Scores : 120", ScoreText.text);
        // The next wave: left while the cannon fires its second fruit.
        run.Until(() => Fruit(FruitType.Normal) || Fruit(FruitType.Bomb));
        run.Type("frames 40", "click Exit_btn", "frames 40");
        Assert.Equal("11", Player.Program.Find("GameResultView(Clone)/shootCount").GetComponent<Text>().text);
        run.AssertNoErrors();
    }

    // The last life goes with two fruits flying by inside the end's 2 s wait: the game ends once, and a shot plays again.
    [Fact]
    public void TheLastLifeLostTwiceEndsTheGameOnce()
    {
        using var run = DeviceRun.Home("fruit05");
        DeviceRun.Play(run, "FruitExpert", "FruitMaster");
        DeviceRun.Shoot(run);
        int ends = 0;
        Game.OnGameEnd += (reason, scores) => ends++;
        // Wave one's fruit goes by, wave two's bomb is shot and its fruit goes by, then wave three's two fruits.
        ShootAt(run, FruitType.Bomb);
        var gameOver = (GameObject)Build.Get(UnityEngine.Object.FindObjectOfType<OverallLogics>(), "GameOverPanel");
        run.Until(() => gameOver.activeSelf, 60);
        run.Type("frames 180");
        Assert.Equal(1, ends);
        DeviceRun.Shoot(run);
        run.Type("frames 180");
        Assert.True(Game.IsGameStarted());
        run.AssertNoErrors();
    }

    static BulletManager Magazine => (BulletManager)Build.Get(UnityEngine.Object.FindObjectOfType<GamingManager>(), "bulletManager");

    // The gun's magazine runs out after 15 shots: a shot is then dropped and a tip says so, until the magazine is changed
    // (out, then in), which fills it again.
    [Fact]
    public void AnEmptyMagazineDropsTheShotUntilItIsChanged()
    {
        using var run = DeviceRun.Home("fruit02");
        DeviceRun.Play(run, "FruitExpert", "FruitMaster");
        DeviceRun.Shoot(run);
        for (int i = 0; i < 15; i++) DeviceRun.Shoot(run, frames: 15);
        Assert.Equal(0, Magazine.getBulletCount);
        DeviceRun.Shoot(run, frames: 15);
        Assert.NotNull(Player.Program.Find("TipBulletNumber(Clone)"));
        run.Type($"ble {DeviceRun.Device} 5C0000", $"ble {DeviceRun.Device} 5C0100");
        Assert.Equal(15, Magazine.getBulletCount);
        Assert.Null(Player.Program.Find("TipBulletNumber(Clone)"));
        DeviceRun.Shoot(run, frames: 15);
        Assert.Equal(14, Magazine.getBulletCount);
        run.AssertNoErrors();
    }

    static FruitBehavior NextFruit()
    {
        for (int i = 0; i < 900; i++)
        {
            var fruit = UnityEngine.Object.FindObjectOfType<FruitBehavior>();
            if (fruit) return fruit;
            Frames(1);
        }
        throw new Xunit.Sdk.XunitException("no fruit came");
    }

    static void Shoot() => ShootCheck.ins.OnGameShoot(10f);

    [Fact]
    public void FruitComesByWaveAShotSplitsItAndABombEndsTheGame()
    {
        using var env = new GameEnv();
        Player.Scenes.Register();
        EngineHost.LoadScene("FruitMaster");
        Frames(2);
        Shoot();
        var fruit = NextFruit();
        Assert.Equal(FruitType.Normal, fruit.GetFruitType());
        Frames(30);
        GameEnv.Aim(Camera.main.WorldToScreenPoint(fruit.transform.position));
        Shoot();
        Frames(1);
        Assert.False(fruit);
        Assert.Equal("Scores : 10", ((TMPro.TextMeshProUGUI)Build.Get(UnityEngine.Object.FindObjectOfType<GamingManager>(), "ScoreText")).text);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<PostSplitBehaviour>()); // the split pieces fly on
        Frames(70);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PostSplitBehaviour>());

        // Wave two: a fruit and a bomb, left to fly in.
        Frames(1200);
        var logic = UnityEngine.Object.FindObjectOfType<OverallLogics>();
        var gameOver = (GameObject)Build.Get(logic, "GameOverPanel");
        Assert.True(gameOver.activeSelf);
        // One life went (wave two's fruit): the bomb ended the game, not the lives.
        Assert.False(((Image)Build.Get(UnityEngine.Object.FindObjectOfType<GamingManager>(), "Life_1_img")).gameObject.activeSelf);
        Assert.Equal("Scores : 10", ((TMPro.TextMeshProUGUI)Build.Get(logic, "FinalScoreText")).text);
        Shoot(); // a shot plays again
        Assert.False(gameOver.activeSelf);
        env.AssertNoErrors();
    }

    // After the five set waves a wave's size comes from the score, and each fruit flies an arc that
    // leaves the cannon and reaches its target point.
    [Fact]
    public void WavesGrowWithTheScoreAndArcsJoinCannonAndTarget()
    {
        UnityEngine.Random.InitState(8);
        Assert.Equal(2, Enumerable.Range(0, 100).Max(GamingValues.GetSpawnNum));
        Assert.Equal(5, Enumerable.Range(0, 100).Max(i => GamingValues.GetSpawnNum(1000)));
        Vector3 spawn = new Vector3(12, 30, 137), target = new Vector3(-4, -6, 0);
        GamingValues.CalcTrajectoryEquationCoef(spawn, target, out float a, out float b, out float c);
        Assert.Equal(spawn.y, a * spawn.z * spawn.z + b * spawn.z + c, 3);
        Assert.Equal(target.y, a * target.z * target.z + b * target.z + c, 3);
        Assert.True(GamingValues.GetFruitLifetime(30, 300) < GamingValues.GetFruitLifetime(0, 0));
    }
}
