using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

/// <summary>
/// Builds the archery scenes (Game, GameChallenge) the way their scene files would: the game's own
/// components on named objects, the views' children their code finds. Errors and exceptions logged
/// by the game land in Errors.
/// </summary>
static class GameScenes
{
    public static readonly List<string> Errors = new();

    static void OnLog(string text, string stack, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) Errors.Add(text + "\n" + stack);
    }

    /// <summary>UserSettings as a fresh install has them (its cached instance dropped).</summary>
    static void FreshSettings() => typeof(UserSettings).GetField("_ins", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

    public static string ErrorText => string.Join("\n---\n", Errors.Take(3));

    static int s_Users;

    /// <summary>
    /// After Engine's fresh world: a solo bow player, signed in to the stand-in server (GameServerFixture)
    /// and past the first-game guides; no errors yet.
    /// </summary>
    public static UserPlayer SignIn()
    {
        string user = "archer7" + ++s_Users;
        AccountTests.Register(user);
        UserPlayer player = AccountTests.Session(AccountTests.Token(user));
        LoginMgr.myUserInfo.guideFinish = ~0;
        // What earlier tests that opened Home left alive (its device holder, the infrared panel) stays out
        // of these games: their shots are fired at the bow, not by a device.
        foreach (Component kept in new Component[] { ShootCheck.ins, InfraredDemo._ins, CameraToLook.ins })
            if (kept) UnityEngine.Object.DestroyImmediate(kept.gameObject);
        InfraredDemo._ins = null;
        GlobalData.MyDeviceMode = DeviceMode.Archery;
        Arrow.speed = 60;
        FreshSettings();
        RegisterViews();
        Errors.Clear();
        Application.logMessageReceived += OnLog;
        return player;
    }

    /// <summary>Ends the session and puts back what the tests changed: solo play, the start's scenes.</summary>
    public static void Leave(UserPlayer player)
    {
        Application.logMessageReceived -= OnLog;
        AccountTests.EndSessions(player);
        GlobalData.pkMatchType = GlobalDataTemp.pkMatchType = PKMatchType.None;
        ChallengeGameMode.enterNextLevel = null;
        GameMgr.gameType = 0;
        FreshSettings();
        Player.Scenes.Register();
    }

    /// <summary>Makes the object at path under parent (each missing segment a new object) and adds the components.</summary>
    public static GameObject Node(Transform parent, string path, params Type[] components)
    {
        GameObject go = null;
        foreach (string name in path.Split('/'))
        {
            Transform found = parent ? parent.Find(name) : null;
            go = found ? found.gameObject : new GameObject(name);
            if (!found && parent) go.transform.SetParent(parent, false);
            parent = go.transform;
        }
        foreach (Type c in components) go.AddComponent(c);
        return go;
    }

    /// <summary>UI leaves: each path's last object gets a Button, an Image and a Text.</summary>
    static void UI(Transform root, string paths)
    {
        foreach (string p in paths.Split(' ')) Node(root, p, typeof(Button), typeof(Image), typeof(Text));
    }

    static void RegisterViews()
    {
        EngineHost.RegisterPrefab("TimeLimitGameDistanceSelectView", v => UI(v.transform, "Layout/Item"));
        EngineHost.RegisterPrefab("PKGameReadyView", v =>
        {
            UI(v.transform, "Panel/Avatar/Sprite Panel/Name Mask Round");
            v.transform.Find("Round").gameObject.AddComponent<TextAutoLanguage>();
        });
        EngineHost.RegisterPrefab("PKGameReadyView_Challenge", v => UI(v.transform, "Panel/Avatar/Sprite Panel/Name Mask"));
        EngineHost.RegisterPrefab("GameResultView", v =>
        {
            v.AddComponent<Canvas>();
            Set(v.GetComponent<GameResultView>(), "gameName", Node(v.transform, "gameName", typeof(Text), typeof(TextAutoLanguage2)).GetComponent<Text>());
        });
        foreach (string number in new[] { "HitTargetNumber", "HitTargetNumber0", "HitTargetNumber1" })
            EngineHost.RegisterPrefab(number, v => v.AddComponent<Text>());
    }

    /// <summary>
    /// Registers and loads a scene of the bow (GameMgr > BowCamera > ArmBow, its arrow, the crosshair
    /// and the HUD) plus what build adds under GameMgr.
    /// </summary>
    public static GameMgr Load(string scene, int gameType, Action<Transform> build)
    {
        GameMgr.gameType = gameType;
        EngineHost.RegisterScene(scene, () =>
        {
            var mgr = Node(null, "GameMgr");
            var cam = Node(mgr.transform, "BowCamera", typeof(Camera), typeof(BowCamera));
            Node(cam.transform, "Scope");
            var bow = Node(cam.transform, "ArmBow").AddComponent<ArmBow>();
            Animations(bow);
            bow.arrow = bow.bullet = ArrowPrefab();
            var canvas = Node(null, "Canvas", typeof(Canvas));
            Node(canvas.transform, "CrossHair", typeof(Image), typeof(CrossHair)).transform.position =
                new Vector3(EngineHost.ScreenWidth / 2f, EngineHost.ScreenHeight / 2f, 0);
            var hud = Node(canvas.transform, "GameAssistUI");
            UI(hud.transform, "Button0 Button1 Button2 Button3 Button4 Button5 Button6 Button10");
            Node(hud.transform, "TargetView", typeof(RectTransform), typeof(TargetView));
            build(mgr.transform);
            hud.AddComponent<GameAssistUI>();
            mgr.AddComponent<GameMgr>();
        });
        EngineHost.LoadScene(scene);
        return GameMgr.ins;
    }

    /// <summary>The arm's and the bow's animation players.</summary>
    static void Animations(Component bow)
    {
        foreach (string field in new[] { "AP_arm", "AP_bow" })
        {
            var ap = Node(bow.transform, field, typeof(AnimationPlayer));
            Clips(ap);
            Set(bow, field, ap.GetComponent<AnimationPlayer>());
        }
    }

    /// <summary>The legacy clips an AnimationPlayer plays (the stand-in's Animation has no AddClip; blank clips end at once).</summary>
    static void Clips(GameObject go)
    {
        typeof(Animation).GetField("m_Animations", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(go.AddComponent<Animation>(), Enumerable.Range(0, 8).Select(i => new AnimationClip { name = "clip" + i }).ToList());
    }

    static void Set(object owner, string field, object value) =>
        owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);

    /// <summary>
    /// Scene GameDouble: GameController with each player's bow camera, bow, crosshair and target face
    /// (on that player's crosshair layer, 6 or 7; the second player's range 100 m to the right), the
    /// distance picker and the hidden settle view.
    /// </summary>
    public static GameController LoadDouble()
    {
        EngineHost.RegisterScene("GameDouble", () =>
        {
            var canvas = Node(null, "GameCanvas", typeof(Canvas));
            var controller = Node(null, "GameController");
            UI(controller.transform, "DistanceSelectView/Layout/Item");
            Node(controller.transform, "DistanceSelectView", typeof(DistanceSelectView));
            var settle = Node(controller.transform, "PKGameSettleView");
            UI(settle.transform, "Win1 Draw1 Score1/Text Win2 Draw2 Score2/Text");
            settle.AddComponent<PKGameSettleViewNew>();
            settle.SetActive(false);
            var hairs = new AimCrossHair[2];
            var fields = new List<(string, object)>();
            for (int i = 0; i < 2; i++)
            {
                var cam = Node(null, $"BowCamera{i + 1}P", typeof(Camera));
                cam.transform.position = new Vector3(100 * i, 0, 0);
                Node(cam.transform, "Scope");
                var bow = Node(cam.transform, "ArmBow").AddComponent<ArmBowDoublePlayer>();
                Animations(bow);
                bow.arrow = ArrowPrefab();
                bow.playerType = (PlayerType)i;
                Set(bow, "bullet", bow.arrow);
                var hair = Node(canvas.transform, $"CrossHair{i + 1}P", typeof(Image));
                hair.transform.position = new Vector3(EngineHost.ScreenWidth / 2f, EngineHost.ScreenHeight / 2f, 0);
                hairs[i] = hair.AddComponent<AimCrossHair>();
                hairs[i].crosshairTran = hair.transform;
                hairs[i].mainCamera = cam.GetComponent<Camera>();
                fields.Add(($"bowCameraDoublePlayer{i + 1}P", cam.AddComponent<BowCameraDoublePlayer>()));
                fields.Add(($"armBowDoublePlayer{i + 1}P", bow));
                var body = Face(Node(null, $"GameArea{i + 1}P/TargetObject/TargetBody", typeof(SphereCollider)), 6 + i);
                body.transform.parent.parent.position = new Vector3(100 * i, 0, 0);
                Node(body.transform, "pointSignLastHit/Mark");
                body.AddComponent<TargetBodyNew>();
            }
            Node(canvas.transform, "GameAssistUIDoublePlayer", typeof(GameAssistUIDoublePlayer));
            var gc = controller.AddComponent<GameController>();
            gc.aimCrossHairs = hairs;
            foreach (var (field, value) in fields) Set(gc, field, value);
        });
        EngineHost.LoadScene("GameDouble");
        return GameController.ins;
    }

    /// <summary>The arrow the bow clones for each shot, with the effects and camera its code finds.</summary>
    static GameObject ArrowPrefab()
    {
        var a = new GameObject("Arrow");
        Node(a.transform, "Head/_hunse_jian");
        Node(a.transform, "Head/EF_kuosanquan/kuosan", typeof(ParticleSystemRenderer));
        Node(a.transform, "Head/EF_kuosanquan/kuosan (1)", typeof(ParticleSystemRenderer));
        Node(a.transform, "Head/EF_baodian");
        Node(a.transform, "EF_tuowei/Trail", typeof(TrailRenderer));
        Node(a.transform, "EF_tuowei_bullet/GB_flame_FX_1");
        Node(a.transform, "Crater");
        Node(a.transform, "Camera", typeof(Camera)).SetActive(false);
        a.AddComponent<ArrowLightSick>();
        a.SetActive(false);
        return a;
    }

    /// <summary>
    /// Scene Game's target: its face (radius 0.6) at the object, facing the bow; the collider is a
    /// large sphere behind it, so the face is flat to within a millimetre.
    /// </summary>
    public static void TargetFace(Transform mgr) =>
        Face(Node(null, "GameArea/TargetObject/TargetBody", typeof(SphereCollider)), 6).AddComponent<TargetBody>();

    static GameObject Face(GameObject body, int layer)
    {
        var collider = body.GetComponent<SphereCollider>();
        collider.radius = 50;
        collider.center = new Vector3(0, 0, 50);
        body.layer = layer;
        Node(body.transform, "CenterPoint");
        Node(body.transform, "SidePoint").transform.localPosition = new Vector3(0.6f, 0, 0);
        Node(body.transform, "RedCircle").SetActive(false);
        return body;
    }

    /// <summary>
    /// Scene GameChallenge: the views GameMgr's modes open (hidden until then), the pheasants' trees,
    /// the wolves' grid and, under Animals, the hidden pheasant, wolf and rabbit the modes clone, each
    /// with hit parts on the crosshair's layer.
    /// </summary>
    public static void HuntGround(Transform mgr)
    {
        Node(mgr, "StoneObstacle").SetActive(false);
        var select = Node(mgr, "HuntGameSelectLevelView");
        for (int i = 1; i <= 5; i++) UI(select.transform, $"Level{i}/Icon0 Level{i}/Icon1 Level{i}/Icon2");
        UI(select.transform, "Level1 Level2 Level3 Level4 Level5");
        var view = Node(mgr, "HunterGameView");
        UI(view.transform, "CountBgArrows TimeBG HpBase");
        var settle = Node(mgr, "HunterGameSettleView");
        UI(settle.transform, "Fail Win Btns/Btn1 Btns/Btn2 Btns/Btn3");
        var pk = Node(mgr, "HunterGameView_LocalPK", typeof(Canvas));
        UI(pk.transform, "CurrentPlayer/Avatar CurrentPlayer/Name CurrentPlayer/Progress CurrentPlayer/Time");
        for (int i = 0; i < 2; i++) UI(pk.transform, $"ScoreBox/Item{i}/Avatar/Sprite ScoreBox/Item{i}/Name ScoreBox/Item{i}/Score ScoreBox/Item{i}/IconDie ScoreBox/Item{i}/MaskDie");
        foreach (var (go, type) in new[] { (select, typeof(HuntGameSelectLevelView)), (view, typeof(HunterGameView)), (settle, typeof(HunterGameSettleView)), (pk, typeof(HunterGameView_LocalPK)) })
        {
            go.AddComponent(type);
            go.SetActive(false);
        }

        // The pheasants' fly plane and their two trees (radius 1), 14 m out either side of the line of fire.
        Node(mgr, "FlyPlane").transform.localPosition = new Vector3(0, 1, 0);
        var trees = Node(mgr, "Trees", typeof(TreeAreaRecorder));
        foreach (var (name, x) in new[] { ("Tree0", -4f), ("Tree1", 4f) })
        {
            var tree = Node(trees.transform, name).transform;
            tree.position = new Vector3(x, 0, 14);
            tree.localScale = new Vector3(2, 6, 2);
        }
        var animals = new GameObject("Animals").transform;
        var yeji = Node(animals, "Yeji");
        Parts(yeji, ("Head", 0.2f), ("Body", 0f), ("Wing", -0.25f));
        yeji.AddComponent<Yeji>();
        yeji.SetActive(false);

        // The wolves' ground: a grid of standing points from 12 to 26 m out, and the points they run back to.
        var grid = Node(mgr, "WolfActGrid");
        Node(grid.transform, "RunBackPoint0").transform.position = new Vector3(-3, 0, 14);
        Node(grid.transform, "RunBackPoint1").transform.position = new Vector3(3, 0, 14);
        string cells = string.Join("\\n", Enumerable.Range(0, 8).Select(r => string.Join(" ", Enumerable.Range(-3, 7).Select(c => $"{c * 1.2f}_0_{12 + 2 * r}"))));
        Set(grid.AddComponent<WolfActGrid>(), "jsonText", new TextAsset("{\"posMatrix\":\"" + cells + "\"}"));
        grid.SetActive(false);
        var wolf = Node(animals, "Wolf", typeof(NavMeshAgent), typeof(AnimationPlayer));
        Node(wolf.transform, "Mesh", typeof(SkinnedMeshRenderer));
        Clips(wolf);
        Parts(wolf, ("Head", 0.7f), ("Body", 0.4f), ("Leg", 0.1f));
        var w = wolf.AddComponent<Wolf>();
        Set(w, "materials", Materials(2));
        Set(w, "outlineMaterials", Materials(2));
        wolf.SetActive(false);

        var rabbit = Node(animals, "Rabbit", typeof(NavMeshAgent), typeof(AnimationPlayer));
        Node(rabbit.transform, "Mesh", typeof(SkinnedMeshRenderer));
        Clips(rabbit);
        Parts(rabbit, ("Head", 0.6f), ("Body", 0.3f), ("Leg", 0f));
        Set(rabbit.AddComponent<Rabbit>(), "materials", Materials(3));
        rabbit.SetActive(false);
    }

    static Material[] Materials(int count) => Enumerable.Range(0, count).Select(_ => new Material(Shader.Find("Standard"))).ToArray();

    /// <summary>An animal's hit parts, one above the other, on the crosshair's layer.</summary>
    static void Parts(GameObject animal, params (string name, float y)[] parts)
    {
        foreach (var (part, y) in parts)
        {
            var go = Node(animal.transform, "TargetAnimalPart_" + part, typeof(SphereCollider));
            go.transform.localPosition = new Vector3(0, y, 0);
            go.GetComponent<SphereCollider>().radius = 0.1f;
            go.layer = 6;
        }
    }

    /// <summary>Where to aim at an animal part.</summary>
    public static Vector3 Part(Component animal, string part) => animal.transform.Find("TargetAnimalPart_" + part).position;

    /// <summary>
    /// Turns the bow camera to look at a point, as the aim device would, waits for the drawn bow
    /// and a steady aim (the shot takes the aim of six physics steps ago) and shoots.
    /// </summary>
    public static void Shoot(Vector3 point)
    {
        var cam = BowCamera.ins.transform;
        cam.rotation = Quaternion.LookRotation(point - cam.position);
        EngineHost.RunFrames(10);
        Assert.True(RunUntil(() => ArmBow.ins.IsCanShoot()), ErrorText);
        ArmBow.ins.ADS_fire();
    }

    /// <summary>Aims a split-screen player's bow camera at a point; the shot needs a steady aim too.</summary>
    public static void Aim(PlayerType player, Vector3 point)
    {
        var cam = GameController.ins.GetBowCameraDoublePlayer(player).transform;
        cam.rotation = Quaternion.LookRotation(point - cam.position);
    }

    /// <summary>Runs frames until the condition holds (at most the given seconds of game time).</summary>
    public static bool RunUntil(Func<bool> done, float seconds = 30)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) EngineHost.RunFrame();
        return done();
    }
}
