using DuckHunter;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

// A mini game played from Home with a simulated device: signed in, on the gun tab with a gun (or on the bow tab with a
// bow), the device paired through the device screens that Home's connect icon opens, back on Home. The infrared
// camera's report of the aim spot is stood for by the game's own position handler, which the report reaches.
public static class DeviceRun
{
    public const string Device = "BluetoothLE#MiniGame-A1B2C3D4E519";
    static int s_Shot;

    public static PlayerRun Home(string user, bool bow = false)
    {
        var run = new PlayerRun();
        run.SignIn(user);
        string kind = bow ? "Bow" : "Gun", picker = bow ? "SmartArcheryView" : "SmartGunView";
        run.Type("frames 1", "click BtnConfirm", "click topBarView/" + (bow ? "BaShou505" : "Gun"), "device " + Device + (bow ? " HOUYI" : " Pistol M9"));
        run.Type("click IconConnect", "click FIRST_PLAYER/btnBg", "click Connect1Parent/" + kind, $"click {picker}/" + (bow ? "HOUYI" : "PistolM9"), "click btnConnect");
        run.Until(() => BluetoothAim.ins.status == global::BluetoothStatusEnum.ConnectSuccess);
        // A bow's first packet (its battery) shows the gyroscope guide, which is closed.
        if (bow) run.Type($"ble {Device} 500A", "click GyrGuidanceView(Clone)/BtnBack");
        run.Type($"click {picker}/BtnBack", "click DeviceViewInfrared/BtnBack");
        return run;
    }

    // A trigger pull: the device's shot packet (a new id each time, as the link drops a repeat), then a few frames.
    public static void Shoot(PlayerRun run, string device = Device, int frames = 12)
    {
        byte id = (byte)++s_Shot;
        run.Type($"ble {device} 5B{id:X2}0A0A{(byte)(0x5B + id + 20):X2}", "frames " + frames);
    }

    public static void Play(PlayerRun run, string cell, string scene)
    {
        run.Type("click " + cell);
        run.Until(() => PlayerRun.Scene == scene);
    }
}

public class DuckHunterTests : IClassFixture<GameServerFixture>
{
    static void Aim(Vector2 at)
    {
        DuckHunter.ValsaNiaController.Instance.OnVec2PositionUpdate(at, at);
    }

    static Duck NextDuck(PlayerRun run)
    {
        run.Until(() => Duck.DuckList.Count > 0 && !Duck.DuckList[0].dead && Duck.DuckList[0].transform.position.y > 0);
        return Duck.DuckList[0];
    }

    // From Home: the shot at the start duck starts the level; a duck shot is hit and scores 100 per duck type, a duck
    // missed three times flies off.
    [Fact]
    public void ADuckHitScoresAndADuckMissedFliesOff()
    {
        using var run = DeviceRun.Home("duck01");
        DeviceRun.Play(run, "LevelDuckHunter", "DuckHunter");
        run.Type("frames 60");
        Aim(GameObject.Find("duckForGameStart").transform.position);
        DeviceRun.Shoot(run);
        Duck duck = NextDuck(run);
        // The duck rises from the bottom of the screen, where the gun's spot can reach it.
        Assert.InRange(duck.transform.position.x, 0, EngineHost.ScreenWidth);
        Assert.InRange(duck.transform.position.y, 0, EngineHost.ScreenHeight / 2);
        Aim(duck.transform.position);
        DeviceRun.Shoot(run);
        Assert.True(duck.dead);
        run.Type("frames 60");
        Assert.Equal((100 * duck.config.type).ToString(), GameObject.Find("textScore").GetComponent<Text>().text);
        run.Until(() => !duck);
        Duck next = NextDuck(run);
        Aim(new Vector2(-500, -500));
        for (int i = 0; i < 3; i++) DeviceRun.Shoot(run);
        Assert.False(next.dead);
        run.Until(() => !next);
        run.AssertNoErrors();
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
        Player.Scenes.Register();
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
        Player.Scenes.Register();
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
