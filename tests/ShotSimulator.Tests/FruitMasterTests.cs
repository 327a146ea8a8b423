using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

public class FruitMasterTests
{
    // The FruitMaster scene: the camera at the origin looking down +z, the cannon far ahead, the
    // "GameManager" object with the game's components, its panels and buttons; fruit, bullet and
    // fruit-mesh prefabs.
    static void RegisterScene()
    {
        EngineHost.RegisterPrefab("Apple", go => Build.Child(go, "Flesh", typeof(MeshRenderer)).tag = "ShatterIncluded");
        EngineHost.RegisterPrefab("FruitBehavior", go => go.AddComponent<SphereCollider>().radius = 1f);
        EngineHost.RegisterPrefab("ArrowBehavior", go => go.AddComponent<Rigidbody>());
        EngineHost.RegisterScene("FruitMaster", () =>
        {
            var cam = new GameObject("Main Camera", typeof(Camera));
            cam.tag = "MainCamera";
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            var root = new GameObject("GameManager", typeof(AudioSource), typeof(ValsaNiaManager));
            var sounds = root.AddComponent<AudioManager>();
            foreach (var pool in new[] { "FruitSmashSounds", "BombExplodeSounds", "ArrowFiringSounds", "CannonFiringSounds", "GunSounds" })
                Build.Set(sounds, pool, new[] { Resources.Load<AudioClip>("Sound") });
            var fruits = root.AddComponent<FruitTypeList>();
            var apple = Resources.Load<GameObject>("Fruits/Apple");
            Build.Set(fruits, "NormalList", new List<GameObject> { apple });
            Build.Set(fruits, "FruitPostSplitMats", new List<Material> { Resources.Load<Material>("Flesh") });
            Build.Set(fruits, "Splashes", new List<GameObject> { Resources.Load<GameObject>("Splash") });
            Build.Set(fruits, "StainList", new List<Sprite> { Resources.Load<Sprite>("Stain") });
            Build.Set(fruits, "Bomb", apple);
            var manager = root.AddComponent<GamingManager>();
            Build.Set(manager, "Cam", cam.GetComponent<Camera>());
            Build.Set(manager, "FruitPrefab", Resources.Load<GameObject>("FruitBehavior"));
            Build.Set(manager, "BulletPrefab", Resources.Load<GameObject>("ArrowBehavior"));
            Build.Set(manager, "hitLayers", (LayerMask)~0);
            foreach (var button in new[] { "Resume_btn", "Pause_btn", "Exit_btn" })
                Build.Set(manager, button, Build.Child(canvas, button, typeof(Image), typeof(Button)));
            var cross = Build.Child(canvas, "AimingCross_img", typeof(Image), typeof(JCFruitMaster));
            Build.Set(manager, "AimingCross_img", cross.GetComponent<Image>());
            var cannon = Build.Child(root, "Cannon", typeof(AudioSource)).AddComponent<CannonController>();
            Build.Child(cannon.gameObject, "FiringPoint");
            var model = Build.Child(cannon.gameObject, "Model", typeof(Animator));
            model.AddComponent<CannonFireBehavior>().CannonParent = cannon;
            Build.Set(cannon, "_GOCannon", model);
            Build.Set(manager, "Cannon", cannon);
            var logic = root.AddComponent<OverallLogics>();
            Build.Set(logic, "CrossHair_Btn", Build.Child(canvas, "CrossHair_Btn", typeof(Image), typeof(Button)).GetComponent<Button>());
        });
    }

    // Runs frames; the cannon's firing animation calls its events while its Shot flag is set.
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.RunFrame();
            var cannon = UnityEngine.Object.FindObjectOfType<CannonFireBehavior>();
            if (cannon && cannon.CannonParent.IsFireAnimating())
            {
                cannon.CannonFire();
                cannon.ExitCannonFire();
            }
        }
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
        RegisterScene();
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
