using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

public class HyperspaceTests
{
    // A Hyperspace level scene: the camera, the canvas with the crosshair (ShootingEvent), the
    // targets' parent and the target template (a disc of radius 150 with its collider), and the
    // GeneratingTarget with its sprites, clips, score popup and bullet icons.
    static void RegisterScene(string name)
    {
        EngineHost.RegisterPrefab("UIManager", go =>
        {
            var manager = go.GetComponent<HyperspaceGame.UIManager>() ?? go.AddComponent<HyperspaceGame.UIManager>();
            Build.Set(manager, "_btnCrosshair", Build.Child(go, "_btnCrosshair", typeof(Image)).AddComponent<Button>());
        });
        EngineHost.RegisterScene(name, () =>
        {
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            var crossHair = Build.Child(canvas, "ShootingEvent", typeof(Image)).AddComponent<ShootingEvent>();
            var target = Build.Child(canvas, "target", typeof(SpineAnimationLoader));
            ((RectTransform)target.transform).sizeDelta = new Vector2(300, 300);
            target.AddComponent<SphereCollider>().radius = 150;
            target.SetActive(false);
            var game = new GameObject("GeneratingTarget", typeof(AudioSource)).AddComponent<GeneratingTarget>();
            game.target = target;
            game.shootingEvent = crossHair;
            game.tp = Build.Child(canvas, "tp").transform;
            game.UI = Build.Child(canvas, "UI").transform;
            game.ScoreLevel = game.EnScoreLevel = game.JPScoreLevel = Enumerable.Range(0, 10).Select(i => Resources.Load<Sprite>("Grade" + i)).ToList();
            game.gameSatrtClips = Enumerable.Range(0, 3).Select(i => Resources.Load<AudioClip>("Start" + i)).ToArray();
            var popup = Build.Child(canvas, "Score").AddComponent<Score>();
            popup.font = Build.Child(popup.gameObject, "font").AddComponent<HyperspaceGame.Font>();
            popup.font.sprites = Enumerable.Range(0, 11).Select(i => Resources.Load<Sprite>("Digit" + i)).ToList();
            game.scoreCom = game.scoreCom1 = popup;
            game.bulletImages = Enumerable.Range(0, 15).Select(i => Build.Child(canvas, "Bullet", typeof(Image))).ToArray();
        });
    }

    // Aims (as the infrared camera does) at a point of the target, given in its radii, and shoots.
    static void Shoot(SpineAnimationLoader target, Vector2 offset)
    {
        var canvas = GeneratingTarget.gm.GetCanvasSize();
        Vector2 local = (Vector2)target.transform.localPosition + offset * target.Radius();
        GeneratingTarget.gm.shootingEvent.OnPositionUpdate(new Vector2((local.x / canvas.x + 0.5f) * EngineHost.ScreenWidth, (local.y / canvas.y + 0.5f) * EngineHost.ScreenHeight));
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
        RegisterScene("Hyperspace03");
        EngineHost.LoadScene("Hyperspace03");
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
        RegisterScene(level);
        EngineHost.LoadScene(level);
        var over = GeneratingTarget.gm.GameOver;
        for (int i = 0; i < 10000 && !over.activeSelf; i++) EngineHost.RunFrame();
        Assert.True(over.activeSelf);
        env.AssertNoErrors();
    }
}
