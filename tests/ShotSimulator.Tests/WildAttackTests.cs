using UnityEngine;
using UnityEngine.UI;
using WildAttack;
using Xunit;

namespace ShotSimulator.Tests;

public class WildAttackTests
{
    // The WildAttack scene: the objects GameMananger, ProcessManager, EnemyManager and UIManager find
    // by name, a barrel, and the prefabs of the panels and of the yellow monsters (a body and a head
    // collider on layer Enemy, armour and armour-break children for each hp above one).
    static void RegisterScene()
    {
        EngineHost.RegisterPrefab("MainPanel", go => Build.Set(go.GetComponent<MainPanel>(), "_btnResetAim", Build.Child(go, "ResetAim", typeof(Text)).AddComponent<Button>()));
        EngineHost.RegisterPrefab("HPBarPanel", go =>
        {
            var bar = Build.Child(go, "HPBar", typeof(CanvasGroup));
            foreach (var fill in new[] { "addHp", "hpBar", "subHp" }) Build.Child(bar, fill, typeof(Image));
            Build.Set(go.GetComponent<HPBarPanel>(), "_HPBarTrans", bar.transform);
        });
        // The bow's held arrow (Player/Arrow) is a plain model until a shot adds WildAttack.Arrow: not the archery Arrow.
        EngineHost.RegisterPrefab("Arrow", go => UnityEngine.Object.DestroyImmediate(go.GetComponent<global::Arrow>(), true));
        EngineHost.RegisterPrefab("CrossHairPanel", go => Build.Child(go, "CrossHair", typeof(WildAttack.CrossHair)));
        EngineHost.RegisterPrefab("FlotagePanel", go => Build.Child(go, "Pool"));
        for (int i = 1; i <= 6; i++)
            EngineHost.RegisterPrefab("balloon_" + i, go =>
            {
                go.AddComponent<AudioSource>();
                go.AddComponent<MeshRenderer>();
                Build.Child(go, "balloon_trigger", typeof(ParticleSystem));
            });
        foreach (var skin in new[] { "flag", "jiandun", "fudun", "maodun" })
            EngineHost.RegisterPrefab("duyanguai_skin_" + skin, go =>
            {
                go.AddComponent<Animator>();
                go.AddComponent<AudioSource>();
                go.AddComponent<Rigidbody>();
                Build.Child(go, "Head", typeof(SphereCollider)).layer = LayerMask.NameToLayer("Enemy");
                Build.Child(go, "Body", typeof(CapsuleCollider)).layer = LayerMask.NameToLayer("Enemy");
                var armor = Build.Child(go, "ArmorTrans");
                var anim = Build.Child(go, "AnimTrans");
                for (int i = 0; i < 2; i++)
                {
                    Build.Child(armor, "Armor").SetActive(false);
                    Build.Child(anim, "Break", typeof(Animator), typeof(AudioSource));
                }
                go.AddComponent<Enemy>();
            });
        EngineHost.RegisterScene("WildAttack", () =>
        {
            var cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource));
            cam.tag = "MainCamera";
            foreach (var name in new[] { "GameOver", "HpBarRoot", "EnemyPool", "BalloonPool" }) new GameObject(name);
            // The bow looks down -x (yaw 270: GameMananger's yaw limits are measured from it, less 360).
            new GameObject("CrossHairTrans").transform.eulerAngles = new Vector3(0, 270, 0);
            new GameObject("Wall", typeof(Animator));
            new GameObject("ProcessAudioSource", typeof(AudioSource));
            new GameObject("Bow", typeof(Bow)).AddComponent<Animator>();
            var particles = Build.Child(new GameObject("finalPos"), "ParticleTrans");
            foreach (var name in new[] { "addhp", "fail", "victory" }) Build.Child(Build.Child(particles, name), "Particle", typeof(ParticleSystem));
            var barrel = Build.Child(new GameObject("BarrelTrans"), "Barrel", typeof(AudioSource), typeof(Animator), typeof(CapsuleCollider));
            Build.Child(barrel, "bomm");
            Build.Child(barrel, "Mesh", typeof(SkinnedMeshRenderer));
            barrel.AddComponent<Barrel>();
            new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            new GameObject("FlotageRoot", typeof(RectTransform), typeof(Canvas));
            new GameObject("GameEnter", typeof(WildAttack.ValsaNiaController), typeof(GameEnter));
        });
    }

    // Loads the scene and runs a second of frames and on until GameEnter has read the tables (from
    // files, as a web request) and set the game up.
    static GameMananger Load()
    {
        EngineHost.LoadScene("WildAttack");
        EngineHost.RunFrames(61);
        for (int i = 0; i < 3000 && GameMananger.GetInstance().HP == 0; i++) EngineHost.RunFrame();
        return GameMananger.GetInstance();
    }

    // What the physics engine does when a flying arrow enters a monster's collider.
    static void ArrowHits(Collider collider)
    {
        var arrow = new GameObject("Arrow").AddComponent<WildAttack.Arrow>();
        arrow.gameObject.SendMessage("OnTriggerEnter", collider);
    }

    [Fact]
    public void TablesLoadTheStageStartsAndArrowsHurtMonsters()
    {
        using var env = new GameEnv();
        RegisterScene();
        var game = Load();
        Assert.Equal(10, game.HP);
        Assert.Equal(0, ProcessManager.GetInstance().CurrLevel);
        var flag = Assert.Single(EnemyManager.GetInstance().enemyList);

        // A valsania shot; the monster standing by the flag falls to one arrow, and the end of its death
        // animation (ResetEnemy: the stand-in animator plays no states) starts stage one.
        WildAttack.ValsaNiaController.Instance.OnShooting(10f);
        ArrowHits(flag.GetComponentInChildren<CapsuleCollider>());
        flag.ResetEnemy();
        EngineHost.RunFrames(2);
        Assert.Equal(1, ProcessManager.GetInstance().CurrLevel);
        EngineHost.RunFrames(60 * 9);
        Assert.Equal(3, EnemyManager.GetInstance().enemyList.Count);

        // Each arrow takes one hp (one armour layer); the last one kills and scores the monster's points.
        var monster = EnemyManager.GetInstance().enemyList.First(e => e.transform.Find("ArmorTrans/Armor").gameObject.activeSelf);
        ArrowHits(monster.GetComponentInChildren<SphereCollider>());
        Assert.False(monster.transform.Find("ArmorTrans/Armor").gameObject.activeSelf);
        Assert.Equal(0, game.TotalScore);
        ArrowHits(monster.GetComponentInChildren<CapsuleCollider>());
        Assert.Equal(20, game.TotalScore);
        env.AssertNoErrors();
    }

    // In touch mode a finger dragged to the right turns the crosshair to the right.
    [Fact]
    public void TouchDragTurnsTheCrossHair()
    {
        using var env = new GameEnv();
        RegisterScene();
        BowCamera.isTouchMode = true;
        try
        {
            Load();
            var crossHair = GameObject.Find("CrossHairTrans").transform;
            EngineHost.SetTouch(0, new Vector2(900, 500));
            EngineHost.RunFrame();
            EngineHost.SetTouch(0, new Vector2(1200, 500));
            EngineHost.RunFrame();
            Assert.InRange(crossHair.eulerAngles.y, 274f, 276f);
            EngineHost.EndTouch(0);
            EngineHost.RunFrame();
            env.AssertNoErrors();
        }
        finally
        {
            BowCamera.isTouchMode = false;
        }
    }
}
