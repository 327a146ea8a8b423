using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

public class HyperspaceTests : IClassFixture<GameServerFixture>
{
    static void Load(string level)
    {
        Player.Scenes.Register();
        EngineHost.LoadScene(level);
    }

    // The infrared camera reports the aim spot at a point of the target, given in its radii (what the report's handler
    // passes on to the crosshair).
    static void Aim(SpineAnimationLoader target, Vector2 offset)
    {
        var canvas = GeneratingTarget.gm.GetCanvasSize();
        Vector2 local = (Vector2)target.transform.localPosition + offset * target.Radius();
        GeneratingTarget.gm.shootingEvent.OnPositionUpdate(new Vector2((local.x / canvas.x + 0.5f) * EngineHost.ScreenWidth, (local.y / canvas.y + 0.5f) * EngineHost.ScreenHeight));
    }

    // From Home: the first level's target, shot at its centre, scores 10.
    [Fact]
    public void ATargetShotByTheGunAtItsCentreScoresTen()
    {
        using var run = DeviceRun.Home("hyper01");
        DeviceRun.Play(run, "MovingTarget", "Hyperspace01");
        SpineAnimationLoader target = null;
        run.Until(() => (target = UnityEngine.Object.FindObjectsOfType<SpineAnimationLoader>().FirstOrDefault(t => t.gameObject.activeSelf)) != null);
        Aim(target, Vector2.zero);
        DeviceRun.Shoot(run);
        Assert.Equal(10, GeneratingTarget.gm.score);
        run.AssertNoErrors();
    }

    // Aims (as the infrared camera does) at a point of the target, given in its radii, and shoots.
    static void Shoot(SpineAnimationLoader target, Vector2 offset)
    {
        Aim(target, offset);
        GeneratingTarget.gm.Shooting(true);
    }

    static SpineAnimationLoader NextTarget()
    {
        for (int i = 0; i < 1200; i++)
        {
            var target = UnityEngine.Object.FindObjectsOfType<SpineAnimationLoader>().FirstOrDefault(t => t.gameObject.activeSelf);
            if (target) return target;
            EngineHost.RunFrame();
        }
        throw new Xunit.Sdk.XunitException("no target came");
    }

    [Fact]
    public void TargetsScoreByRingAndTheLevelCountsHits()
    {
        using var env = new GameEnv();
        Load("Hyperspace03");
        Shoot(NextTarget(), Vector2.zero);
        EngineHost.RunFrames(15);
        Assert.Equal(10, GeneratingTarget.gm.score);
        Shoot(NextTarget(), new Vector2(0.55f, -0.3f));
        EngineHost.RunFrames(15);
        Assert.Equal(14, GeneratingTarget.gm.score);
        var over = GeneratingTarget.gm.GameOver;
        for (int i = 0; i < 8000 && !over.activeSelf; i++) EngineHost.RunFrame();
        Assert.True(over.activeSelf);
        Assert.Equal("2", GeneratingTarget.gm.hitCountUI.text);
        Assert.Equal("2", GeneratingTarget.gm.clipsizeUI.text);
        env.AssertNoErrors();
    }

    // Every order of the other two levels lays out its targets (sides, quadrants, rows, paths) and
    // the level ends once their show times are over.
    [Theory]
    [InlineData("Hyperspace01")]
    [InlineData("Hyperspace02")]
    public void EveryOrderOfALevelLaysOutAndTheLevelEnds(string level)
    {
        using var env = new GameEnv();
        Load(level);
        var over = GeneratingTarget.gm.GameOver;
        for (int i = 0; i < 10000 && !over.activeSelf; i++) EngineHost.RunFrame();
        Assert.True(over.activeSelf);
        env.AssertNoErrors();
    }
}
