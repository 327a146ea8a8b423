using DragonBones;
using DuckHunter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

public class DuckHunterTests
{
    // The DuckHunter scene as its scene file would hold it: one canvas with the game's components, the
    // labels GameUI formats through TextAutoLanguage2, and a Duck prefab with its three looks.
    static void RegisterScene()
    {
        EngineHost.RegisterScene("DuckHunter", () =>
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            var manager = canvas.AddComponent<GameManager>();
            ((RectTransform)Build.Child(canvas, "duckBox").transform).sizeDelta = new Vector2(1920, 1080);
            Build.Set(manager, "duckBox", canvas.transform.Find("duckBox"));
            var ui = canvas.AddComponent<GameUI>();
            Build.Set(ui, "textLevel", Build.Label(canvas, "textLevel", "LevelDuckHunter"));
            Build.Set(ui, "textScoreBest", Build.Label(canvas, "textScoreBest", "game_challenge_pk_score"));
            var slider = Build.Child(canvas, "levelSlider").AddComponent<Slider>();
            Build.Label(slider.gameObject, "Text", "LevelDuckHunter");
            Build.Set(ui, "levelSlider", slider);
            var bullets = Build.Child(canvas, "bulletRTF");
            for (int i = 0; i <= 3; i++) Build.Child(bullets, "Icon").AddComponent<Image>();
            Build.Set(ui, "bulletRTF", bullets.transform);
            Build.Set(ui, "btnCrosshair", Build.Child(canvas, "btnCrosshair", typeof(Image)).AddComponent<Button>());
            var counts = Build.Child(canvas, "duckCountRTF");
            for (int i = 0; i <= 10; i++) Build.Child(counts, "Icon").AddComponent<Image>();
            Build.Set(ui, "duckCountRTF", counts.transform);
            var arrows = Build.Child(canvas, "arrowBox");
            Build.Child(arrows, "Arrow").AddComponent<Image>();
            Build.Child(arrows, "Bullet").AddComponent<Image>();
            Build.Set(ui, "arrowBox", arrows.transform);
            canvas.AddComponent<TextGameScreenCenter>();
            var crossHair = Build.Child(canvas, "CrossHair");
            Build.Child(crossHair, "Image").AddComponent<Image>();
            crossHair.AddComponent<DuckHunter.CrossHair>();
            canvas.AddComponent<DuckHunter.ValsaNiaController>();
        });
        EngineHost.RegisterPrefab("Duck", go =>
        {
            go.AddComponent<RectTransform>();
            for (int i = 0; i < 3; i++) Build.Child(go, "Look").AddComponent<UnityArmatureComponent>();
            Build.Child(go, "Arrow");
        });
    }

    static void Shoot(Vector2 at)
    {
        GameEnv.Aim(at);
        DuckHunter.ValsaNiaController.Instance.OnShooting(10f);
        EngineHost.RunFrames(13);
    }

    // Plays one level: hits the first `hits` ducks, lets the others fly off by missing three times.
    static int PlayLevel(int hits)
    {
        var start = (RectTransform)GameObject.Find("duckForGameStart").transform;
        EngineHost.RunFrames(61);
        Shoot(start.position);
        int score = 0;
        for (int n = 0; n < 10; n++)
        {
            int frames = 0;
            while (Duck.DuckList.Count == 0 || Duck.DuckList[0].dead)
            {
                EngineHost.RunFrame();
                Assert.True(++frames < 600, "no duck came");
            }
            Duck duck = Duck.DuckList[0];
            if (n < hits)
            {
                score += 100 * duck.config.type;
                Shoot(duck.transform.position);
                Assert.True(duck.dead);
            }
            else
            {
                for (int i = 0; i < 3; i++) Shoot(new Vector2(-500, -500));
            }
            for (int f = 0; duck; f++)
            {
                EngineHost.RunFrame();
                Assert.True(f < 600, "the duck stays");
            }
        }
        return score;
    }

    [Fact]
    public void OutBoundArrowsShowWhereTheAimLeftTheScreen()
    {
        using var env = new GameEnv();
        RegisterScene();
        EngineHost.LoadScene("DuckHunter");
        EngineHost.RunFrames(2);
        var checker = UnityEngine.Object.FindObjectOfType<CrossHairOutBoundChecker1>();
        foreach (var (aim, arrow) in new[] { (new Vector2(-5, 500), "arrowLeft"), (new Vector2(900, 1200), "arrowTop"), (new Vector2(900, 500), null) })
        {
            GameEnv.Aim(aim);
            EngineHost.RunFrame();
            foreach (var name in new[] { "arrowLeft", "arrowRight", "arrowBottom", "arrowTop" })
                Assert.Equal(name == arrow, ((GameObject)Build.Get(checker, name)).activeSelf);
        }
        env.AssertNoErrors();
    }

    [Theory]
    [InlineData(6, 2)]
    [InlineData(5, 1)]
    public void HitsScoreByDuckTypeAndSixHitsPassTheLevel(int hits, int nextLevel)
    {
        using var env = new GameEnv();
        RegisterScene();
        GameManager.DefaultLevel = 1;
        EngineHost.LoadScene("DuckHunter");
        int score = PlayLevel(hits);
        EngineHost.RunFrames(300);
        Assert.Equal(score, LoginMgr.myUserInfo.timeLimitGameScores["DuckHunter"]);
        Assert.Equal(nextLevel, GameManager.Instance.level);
        Assert.Equal(nextLevel == 2, Duck.DuckList.Count == 1); // a passed level's next one starts at once
        env.AssertNoErrors();
    }
}
