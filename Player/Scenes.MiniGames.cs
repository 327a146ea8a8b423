// The mini games' scenes and prefabs: Duck Hunter, Wild Attack (and its two-player scene), Fruit Master, the three
// Hyperspace levels and the Shot Simulator's ranking rows.
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterMiniGames()
        {
            RegisterDuckHunter();
            RegisterWildAttack();
            RegisterFruitMaster();
            RegisterHyperspace();
            RegisterShotSimulatorRanking();
        }

        // Duck Hunter: one canvas with the game, its overlay and the aim; the ducks fly in a screen-sized box, and a
        // bow's aim turns the CameraToLook. The overlay's labels are filled from the language table (the best score's is
        // shown once there is one), its shot and duck rows hold a skipped first child and then an icon per shot or duck,
        // its crosshair button shows its state on its picture, and the arrow box holds a template per device mode, in the
        // order of their values.
        static void RegisterDuckHunter()
        {
            EngineHost.RegisterScene("DuckHunter", () =>
            {
                GameObject canvas = Root("Canvas", typeof(DuckHunter.GameManager));
                DuckHunter.GameManager manager = canvas.GetComponent<DuckHunter.GameManager>();
                RectTransform ducks = (RectTransform)Child(canvas, "duckBox").transform;
                ducks.sizeDelta = new Vector2(1920, 1080);
                Set(manager, "duckBox", ducks);
                DuckHunter.GameUI ui = canvas.AddComponent<DuckHunter.GameUI>();
                Set(ui, "textLevel", Label(canvas, "textLevel", "DuckHunter_Level"));
                Set(ui, "textScoreBest", Label(canvas, "textScoreBest", "game_challenge_pk_score")).gameObject.SetActive(false);
                Label(Set(ui, "levelSlider", Child(canvas, "levelSlider").AddComponent<Slider>()).gameObject, "Text", "DuckHunter_Level");
                Set(ui, "bulletRTF", Icons(canvas, "bulletRTF", 4));
                Set(ui, "duckCountRTF", Icons(canvas, "duckCountRTF", 11));
                Set(ui, "btnCrosshair", Child(canvas, "btnCrosshair").AddComponent<Image>().gameObject.AddComponent<Button>());
                RectTransform arrows = (RectTransform)Child(canvas, "arrowBox").transform;
                Child(arrows.gameObject, "Arrow", false).AddComponent<Image>();
                Child(arrows.gameObject, "Bullet", false).AddComponent<Image>();
                Set(ui, "arrowBox", arrows);
                canvas.AddComponent<DuckHunter.TextGameScreenCenter>();
                GameObject crossHair = Child(canvas, "CrossHair");
                Child(crossHair, "Image").AddComponent<Image>();
                crossHair.AddComponent<DuckHunter.CrossHair>();
                canvas.AddComponent<DuckHunter.ValsaNiaController>();
                new GameObject("CameraToLook", typeof(CameraToLook));
            });
            // A duck: a look (armature) per duck type, then the arrow that sticks in a shot duck.
            EngineHost.RegisterPrefab("DuckHunter/Prefabs/Duck", go =>
            {
                // A duck's place is measured from the bottom left of the duck box, where it rises and falls.
                RectTransform duck = go.AddComponent<RectTransform>();
                duck.anchorMin = duck.anchorMax = Vector2.zero;
                for (int i = 1; i <= 3; i++)
                {
                    Child(go, "Look" + i).AddComponent<UnityArmatureComponent>();
                }
                Child(go, "Arrow");
            });
        }

        // Wild Attack: the objects that GameMananger, ProcessManager, EnemyManager, the pools and UIManager find by name,
        // the CameraToLook that a bow's aim turns, a barrel, and the prefabs of the panels, the balloons and the yellow
        // monsters: 3 m tall, a head and a body collider on layer Enemy, an armour and an armour-break child for each hp
        // above one, and an animator whose birth and death play for a second, and whose attack strikes halfway.
        static void RegisterWildAttack()
        {
            EngineHost.RegisterScene("WildAttack", () => WildAttackScene(false));
            EngineHost.RegisterScene("WildAttackDouble", () => WildAttackScene(true));
            EngineHost.RegisterPrefab("UI/MainPanel", go => Set(go.GetComponent<WildAttack.MainPanel>(), "_btnResetAim", Child(go, "ResetAim").AddComponent<Text>().gameObject.AddComponent<Button>()));
            EngineHost.RegisterPrefab("UI/HPBarPanel", go =>
            {
                GameObject bar = Child(go, "HPBar");
                bar.AddComponent<CanvasGroup>();
                foreach (string fill in new[] { "addHp", "hpBar", "subHp" })
                {
                    Child(bar, fill).AddComponent<Image>();
                }
                Set(go.GetComponent<WildAttack.HPBarPanel>(), "_HPBarTrans", bar.transform);
            });
            // The bow's held arrow is a plain model until a shot adds WildAttack.Arrow (not the archery Arrow): its sound,
            // its body (kinematic, so that its trigger meets the ground too) and trigger (an 80 cm shaft along its flight),
            // its model (shaft and fletching, which grey once it lands) and its two trails.
            EngineHost.RegisterPrefab("Player/Arrow", go =>
            {
                Object.DestroyImmediate(go.GetComponent<global::Arrow>(), true);
                go.AddComponent<AudioSource>();
                go.AddComponent<Rigidbody>().isKinematic = true;
                CapsuleCollider shaft = go.AddComponent<CapsuleCollider>();
                shaft.isTrigger = true;
                shaft.direction = 2;
                shaft.radius = 0.05f;
                shaft.height = 0.8f;
                Child(go, "Model").AddComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
                Child(go, "Trail1");
                Child(go, "Trail2");
            });
            EngineHost.RegisterPrefab("UI/CrossHairPanel", go => Child(go, "CrossHair").AddComponent<WildAttack.CrossHair>());
            // A floating score or hp: the text that a Flotage, added by its pool, writes.
            EngineHost.RegisterPrefab("UI/TextFlotage", go => go.AddComponent<Text>());
            for (int i = 1; i <= 6; i++)
            {
                EngineHost.RegisterPrefab("StageProperty/balloon_" + i, go =>
                {
                    go.layer = LayerMask.NameToLayer("StageProperty");
                    go.AddComponent<SphereCollider>();
                    go.AddComponent<AudioSource>();
                    go.AddComponent<MeshRenderer>();
                    Child(go, "balloon_trigger").AddComponent<ParticleSystem>();
                });
            }
            foreach (string skin in new[] { "flag", "jiandun", "fudun", "maodun" })
            {
                EngineHost.RegisterPrefab("Enemy/yellow/duyanguai_skin_" + skin, go =>
                {
                    Animator animator = go.AddComponent<Animator>();
                    animator.AddState("Born", "born", 1f);
                    animator.AddState("Dead1", "dead1", 1f);
                    animator.AddState("Dead2", "dead2", 1f);
                    for (int weapon = 1; weapon <= 3; weapon++)
                    {
                        animator.AddState("Attack" + weapon, "attack" + weapon, 1f, new AnimationEvent { time = 0.5f, functionName = "Attack" });
                    }
                    go.AddComponent<AudioSource>();
                    go.AddComponent<Rigidbody>();
                    GameObject head = Child(go, "Head");
                    head.layer = LayerMask.NameToLayer("Enemy");
                    head.transform.localPosition = new Vector3(0, 2.5f, 0);
                    head.AddComponent<SphereCollider>().radius = 0.4f;
                    GameObject body = Child(go, "Body");
                    body.layer = LayerMask.NameToLayer("Enemy");
                    CapsuleCollider trunk = body.AddComponent<CapsuleCollider>();
                    trunk.center = new Vector3(0, 1, 0);
                    trunk.radius = 0.6f;
                    for (int i = 0; i < 2; i++)
                    {
                        Child(go, "ArmorTrans/Armor" + i, false);
                        GameObject armourBreak = Child(go, "AnimTrans/Break" + i);
                        armourBreak.AddComponent<Animator>();
                        armourBreak.AddComponent<AudioSource>();
                    }
                    go.AddComponent<WildAttack.Enemy>();
                });
            }
        }

        // The fruits: five normal ones, whose post-split materials, splashes and stains are lists in their order, then the
        // bomb and the three bonus fruits, each with its splash and (all but the bomb) its stain.
        static readonly string[] s_NormalFruits = { "Apple", "Orange", "Pear", "Peach", "Lemon" };
        static readonly string[] s_SpecialFruits = { "Bomb", "FrozenBanana", "ComboPomegranate", "RainbowApple" };

        // Fruit Master: the game camera is the main camera at the origin looking down +z, which frosts over; the cannon
        // is far ahead, and its model's firing animation (while "Shot" is set) fires the cannon halfway and ends the shot. The "GameManager" object (ArrowBehavior finds it by that name) holds the game, its sounds and
        // fruit lists, the start and game-over panels, and the bow's aim, which turns the CameraToLook; a gun's magazine
        // shows a bullet a round. The fruit, the bullet, the fruit meshes, the hit texts and the rainbow apple's bubble are
        // prefabs that the scene refers to.
        static void RegisterFruitMaster()
        {
            EngineHost.RegisterScene("FruitMaster", () =>
            {
                GameObject root = Root("GameManager", typeof(AudioSource));
                GameObject canvas = GameObject.Find("Canvas");
                Camera camera = Camera.main;
                camera.gameObject.AddComponent<FrostEffect>();
                new GameObject("CameraToLook", typeof(CameraToLook));
                root.AddComponent<ValsaNiaManager>();
                AudioManager sounds = root.AddComponent<AudioManager>();
                foreach (string pool in new[] { "FruitSmashSounds", "BombExplodeSounds", "ArrowFiringSounds", "CannonFiringSounds", "GunSounds" })
                {
                    Set(sounds, pool, new[] { Resources.Load<AudioClip>("Audios/" + pool) });
                }
                FruitTypeList fruits = root.AddComponent<FruitTypeList>();
                Set(fruits, "NormalList", s_NormalFruits.Select(n => Resources.Load<GameObject>("Fruits/" + n)).ToList());
                Set(fruits, "FruitPostSplitMats", s_NormalFruits.Select(n => Resources.Load<Material>("Fruits/" + n + "Flesh")).ToList());
                Set(fruits, "Splashes", s_NormalFruits.Select(n => Resources.Load<GameObject>("Fruits/" + n + "Splash")).ToList());
                Set(fruits, "StainList", s_NormalFruits.Select(n => Resources.Load<Sprite>("Fruits/" + n + "Stain")).ToList());
                foreach (string special in s_SpecialFruits)
                {
                    Set(fruits, special, Resources.Load<GameObject>("Fruits/" + special));
                    Set(fruits, special + "Splash", Resources.Load<GameObject>("Fruits/" + special + "Splash"));
                    if (special != "Bomb")
                    {
                        Set(fruits, special + "Stain", Resources.Load<Sprite>("Fruits/" + special + "Stain"));
                    }
                }
                GamingManager manager = root.AddComponent<GamingManager>();
                Set(manager, "ComboTextPrefab", Resources.Load<GameObject>("ComboTextBehavior"));
                Set(manager, "CriticalTextPrefab", Resources.Load<GameObject>("CriticalTextBehavior"));
                Set(manager, "AddLifeTextPrefab", Resources.Load<GameObject>("AddLifeTextScript"));
                Set(manager, "FullscreenClearBubble", Resources.Load<GameObject>("FullscreenClearBubbleBehavior"));
                Set(manager, "Cam", camera);
                Set(manager, "FruitPrefab", Resources.Load<GameObject>("FruitBehavior"));
                Set(manager, "BulletPrefab", Resources.Load<GameObject>("ArrowBehavior"));
                Set(manager, "ArrowPrefab", Resources.Load<GameObject>("ArrowBehavior"));
                Set(manager, "hitLayers", (LayerMask)~0);
                foreach (string button in new[] { "Resume_btn", "Pause_btn", "Exit_btn" })
                {
                    Set(manager, button, Child(canvas, button).AddComponent<Image>().gameObject).AddComponent<Button>();
                }
                GameObject cross = Child(canvas, "AimingCross_img");
                Set(manager, "AimingCross_img", cross.AddComponent<Image>());
                cross.AddComponent<JCFruitMaster>();
                GameObject cannonObject = Child(root, "Cannon");
                cannonObject.AddComponent<AudioSource>();
                CannonController cannon = Set(manager, "Cannon", cannonObject.AddComponent<CannonController>());
                Child(cannonObject, "FiringPoint");
                GameObject model = Set(cannon, "_GOCannon", Child(cannonObject, "Model"));
                model.AddComponent<Animator>().AddState("Fire", "Shot", 1f, new AnimationEvent { time = 0.5f, functionName = "CannonFire" },
                    new AnimationEvent { time = 1f, functionName = "ExitCannonFire" });
                model.AddComponent<CannonFireBehavior>().CannonParent = cannon;
                Set(root.AddComponent<OverallLogics>(), "CrossHair_Btn", Child(canvas, "CrossHair_Btn").AddComponent<Image>().gameObject.AddComponent<Button>());
                BulletManager magazine = Set(manager, "bulletManager", Child(canvas, "bulletManager").AddComponent<BulletManager>());
                magazine.bulletImages = Enumerable.Range(0, 15).Select(i => Child(canvas, "bulletManager/Bullet" + i).AddComponent<Image>()).ToArray();
                magazine.bulletSprite = Resources.Load<Sprite>("Textures/Bullet/Bullet");
                magazine.bulletHalfSprite = Resources.Load<Sprite>("Textures/Bullet/BulletHalf");
                magazine.emptyBulletSprite = Resources.Load<Sprite>("Textures/Bullet/BulletEmpty");
            });
            // The tip that the magazine is empty: its text, and its picture in the player's language.
            EngineHost.RegisterPrefab("Common/TipBulletNumber", go =>
            {
                go.AddComponent<RectTransform>();
                Child(go, "Image").AddComponent<Image>().gameObject.AddComponent<BulletNullTip>();
            });
            foreach (string fruit in s_NormalFruits.Concat(s_SpecialFruits))
            {
                EngineHost.RegisterPrefab("Fruits/" + fruit, go => Child(go, "Flesh").AddComponent<MeshRenderer>().gameObject.tag = "ShatterIncluded");
            }
            // The fruit, with the ice it is frosted with (a part with or without a texture of its own).
            EngineHost.RegisterPrefab("FruitBehavior", go =>
            {
                go.AddComponent<SphereCollider>().radius = 1f;
                go.GetComponent<FruitBehavior>().IceMat_Tex = Resources.Load<Material>("Fruits/Ice");
                go.GetComponent<FruitBehavior>().IceMat_NoTex = Resources.Load<Material>("Fruits/IceTinted");
            });
            // The hit texts (a critical hit, a combo, a life won back, with its heart) are UI texts shown under the game's UI.
            foreach (string text in new[] { "CriticalTextBehavior", "ComboTextBehavior", "AddLifeTextScript" })
            {
                EngineHost.RegisterPrefab(text, go => go.AddComponent<TMPro.TextMeshProUGUI>());
            }
            // The rainbow apple's bubble: a trigger sphere that grows over the field, splitting each fruit it meets.
            EngineHost.RegisterPrefab("FullscreenClearBubbleBehavior", go => go.AddComponent<SphereCollider>().isTrigger = true);
            EngineHost.RegisterPrefab("ArrowBehavior", go => go.AddComponent<Rigidbody>());
        }

        // A Hyperspace level: the canvas with the crosshair (ShootingEvent), the targets' parent and the hidden target
        // template (a disc of radius 150 with its collider, named so that a shot's ray knows it), and the GeneratingTarget
        // with its grade sprites, start clips, score popups and bullet icons. It makes the UIManager prefab, whose
        // crosshair button shows its state on its picture.
        static void RegisterHyperspace()
        {
            foreach (string level in new[] { "Hyperspace01", "Hyperspace02", "Hyperspace03" })
            {
                EngineHost.RegisterScene(level, () =>
                {
                    GameObject root = Root("GeneratingTarget", typeof(AudioSource));
                    GameObject canvas = GameObject.Find("Canvas");
                    GeneratingTarget game = root.AddComponent<GeneratingTarget>();
                    game.shootingEvent = Child(canvas, "ShootingEvent").AddComponent<Image>().gameObject.AddComponent<ShootingEvent>();
                    GameObject target = Child(canvas, "target", false);
                    ((RectTransform)target.transform).sizeDelta = new Vector2(300, 300);
                    target.AddComponent<SphereCollider>().radius = 150;
                    target.AddComponent<SpineAnimationLoader>();
                    game.target = target;
                    game.tp = Child(canvas, "tp").transform;
                    game.UI = Child(canvas, "UI").transform;
                    game.ScoreLevel = game.EnScoreLevel = game.JPScoreLevel = Enumerable.Range(0, 10).Select(i => Resources.Load<Sprite>("Textures/Grade" + i)).ToList();
                    game.gameSatrtClips = Enumerable.Range(0, 3).Select(i => Resources.Load<AudioClip>("Audios/Start" + i)).ToArray();
                    Score popup = Child(canvas, "Score").AddComponent<Score>();
                    popup.font = Child(popup.gameObject, "font").AddComponent<HyperspaceGame.Font>();
                    popup.font.sprites = Enumerable.Range(0, 11).Select(i => Resources.Load<Sprite>("Textures/Digit" + i)).ToList();
                    game.scoreCom = game.scoreCom1 = popup;
                    game.bulletImages = Enumerable.Range(0, 15).Select(i => Child(canvas, "Bullets/Bullet" + i).AddComponent<Image>().gameObject).ToArray();
                    game.bulletFull = Resources.Load<Sprite>("Textures/Bullet/Bullet");
                    game.bulletHalf = Resources.Load<Sprite>("Textures/Bullet/BulletHalf");
                });
            }
            EngineHost.RegisterPrefab("UIManager", go => Set(go.AddComponent<HyperspaceGame.UIManager>(), "_btnCrosshair", Child(go, "_btnCrosshair").AddComponent<Image>().gameObject.AddComponent<Button>()));
        }

        // The Shot Simulator's leaderboard and the settlement's: rows with a medal for each of the first three ranks, the
        // player's own row, and on the leaderboard a toggle for each value of its five filters, tagged with that value
        // and labelled from the string table, under a header that shows the one chosen.
        static void RegisterShotSimulatorRanking()
        {
            EngineHost.RegisterPrefab("Prefabs/UI/Ranking/RankingItem", go => Medals(go.GetComponent<ShotSimulator.UI.RankingItem>()));
            EngineHost.RegisterPrefab("Prefabs/UI/Ranking/SettlementRankingItem", go => Medals(go.AddComponent<ShotSimulator.UI.RankingItem>()));
            EngineHost.RegisterPrefab("TrainSettlementUIView", go =>
            {
                UIView(go);
                Medals(Set(go.GetComponent<ShotSimulator.UI.TrainSettlementUIView>(), "selfRankingItem", Child(go, "selfRankingItem").AddComponent<ShotSimulator.UI.RankingItem>()));
            });
            EngineHost.RegisterPrefab("RankingUIView", go =>
            {
                UIView(go);
                ShotSimulator.UI.RankingUIView view = go.GetComponent<ShotSimulator.UI.RankingUIView>();
                Medals(Set(view, "selfRankingItem", Child(go, "selfRankingItem").AddComponent<ShotSimulator.UI.RankingItem>()));
                view.TimeLocalize = Filters(go, "Time", view.m_TimeFilterToggles, new[] { "rank_time_week", "rank_time_month", "rank_time_year" },
                    (toggle, i) => toggle.AddComponent<ShotSimulator.Tool.TimeTypeEnumTag>().m_TimeFilterType = (ShotSimulator.TimeFilterType)i);
                ShotSimulator.Train.Info.BaseTrainInfo[] drills = Resources.LoadAll<ShotSimulator.Train.Info.BaseTrainInfo>("ScriptableObjects/TrainInfo")
                    .Where(info => info.trainType != ShotSimulator.Train.Info.TrainType.Customize).ToArray();
                view.TrainTaskLocalize = Filters(go, "TrainTask", view.m_TrainTaskToggles, drills.Select(info => info.detail.nameID).ToArray(),
                    (toggle, i) => toggle.AddComponent<ShotSimulator.Tool.TrainTaskTypeEnumTag>().m_TrainTaskType = drills[i].trainTaskType);
                view.DifficultyLocalize = Filters(go, "Difficulty", view.m_DifficultyTypeToggles, new[] { "train_level_recruit", "train_level_vanguard", "train_level_elite" },
                    (toggle, i) => toggle.AddComponent<ShotSimulator.Tool.DifficultyTypeEnumTag>().m_DifficultyType = (ShotSimulator.DifficultyType)i);
                view.modeLocalize = Filters(go, "Mode", view.m_ModeTypeToggles, new[] { "train_mode_non_tactical", "train_mode_tactical" },
                    (toggle, i) => toggle.AddComponent<ShotSimulator.Tool.ModeTypeEnumTag>().m_ModeType = (ShotSimulator.ModeType)i);
                view.deviceLocalize = Filters(go, "Device", view.m_DeviceTypeToggles, new[] { "firearm_m9", "firearm_m17", "firearm_m416" },
                    (toggle, i) => toggle.AddComponent<ShotSimulator.Tool.DeviceTypeEnumTag>().m_DeviceType = (ShotSimulator.FirearmDeviceType)i);
            });
        }

        static void Medals(ShotSimulator.UI.RankingItem row)
        {
            row.rankSprits = Enumerable.Range(1, 3).Select(rank => Resources.Load<Sprite>("Textures/Ranking/Rank" + rank)).ToArray();
        }

        // A filter's panel ("TimeFilter"): a toggle for each label key (its name the key), tagged by tag with its index;
        // gives the header label.
        static UnityEngine.Localization.Components.LocalizeStringEvent Filters(GameObject view, string name, List<Toggle> toggles, string[] keys, System.Action<GameObject, int> tag)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                GameObject toggle = Child(view, name + "Filter/" + keys[i]);
                toggles.Add(toggle.AddComponent<Toggle>());
                tag(toggle, i);
                Localized(Child(toggle, "Label"), keys[i]);
            }
            return Localized(Child(view, name + "Filter/Header"), null);
        }

        // A Text that shows an entry of the string table.
        static UnityEngine.Localization.Components.LocalizeStringEvent Localized(GameObject go, string key)
        {
            go.AddComponent<Text>();
            UnityEngine.Localization.Components.LocalizeStringEvent text = go.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
            text.SetTable("LanguagesTable");
            if (key != null)
            {
                text.SetEntry(key);
            }
            return text;
        }

        // The field looks down -x: the camera, the bows and their crosshairs stand at eye height behind the wall, yaw 270
        // (from which GameMananger's yaw limits are measured, less 360), so that a bow held still shoots straight down the
        // field. The ground ('Plane', a sphere so large that it is flat here, its top at y = 0) holds the monsters and stops
        // a missed arrow; the flag's monster and the tables' paths (Assets/StreamingAssets) lie ahead, the paths meeting
        // at the gate in front of the wall (finalPos, where the wall's hp bar hangs). The barrel stands aside, off the
        // paths, and the game-over view looks down on the field from above. A bow's animator starts in its drawn state
        // ("Start", played through), from which it shoots; the barrel's bursts on its trigger. The two-player scene has
        // the second player's bow (whose arrows are that player's) and crosshair, and its GameEnter plays for two.
        static void WildAttackScene(bool twoPlayers)
        {
            Vector3 eye = new Vector3(0, 1.6f, 0), ahead = new Vector3(0, 270, 0);
            GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource));
            camera.tag = "MainCamera";
            camera.transform.position = eye;
            camera.transform.eulerAngles = ahead;
            GameObject ground = new GameObject("Plane");
            ground.layer = LayerMask.NameToLayer("Plane");
            SphereCollider earth = ground.AddComponent<SphereCollider>();
            earth.radius = 10000;
            earth.center = new Vector3(0, -10000, 0);
            Transform gameOver = new GameObject("GameOver").transform;
            gameOver.position = new Vector3(0, 8, 0);
            gameOver.eulerAngles = new Vector3(15, 270, 0);
            new GameObject("HpBarRoot").transform.position = new Vector3(-10, 0, 0);
            foreach (string name in new[] { "EnemyPool", "BalloonPool" })
            {
                new GameObject(name);
            }
            foreach (string player in twoPlayers ? new[] { "", "_2P" } : new[] { "" })
            {
                Transform crossHair = new GameObject("CrossHairTrans" + player).transform;
                crossHair.position = eye;
                crossHair.eulerAngles = ahead;
                GameObject bow = new GameObject("Bow" + player, typeof(Animator));
                bow.transform.position = eye;
                bow.GetComponent<Animator>().Play("Start", 0, 1f);
                Set(bow.AddComponent<WildAttack.Bow>(), "playerTypeEnum", player == "" ? WildAttack.PlayerTypeEnum.First : WildAttack.PlayerTypeEnum.Second);
            }
            new GameObject("Wall", typeof(Animator)).transform.position = new Vector3(-10, 0, 0);
            new GameObject("ProcessAudioSource", typeof(AudioSource));
            GameObject finalPos = new GameObject("finalPos");
            finalPos.transform.position = new Vector3(-10, 0, 0);
            GameObject particles = Child(finalPos, "ParticleTrans");
            foreach (string name in new[] { "addhp", "fail", "victory" })
            {
                Child(particles, name + "/Particle").AddComponent<ParticleSystem>();
            }
            GameObject barrels = new GameObject("BarrelTrans");
            barrels.transform.position = new Vector3(-20, 0, -12);
            GameObject barrel = Child(barrels, "Barrel");
            barrel.layer = LayerMask.NameToLayer("Barrel");
            barrel.AddComponent<AudioSource>();
            barrel.AddComponent<Animator>().AddState("Boom", "trigger", 1f);
            barrel.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
            Child(barrel, "bomm");
            Child(barrel, "Mesh").AddComponent<SkinnedMeshRenderer>();
            barrel.AddComponent<WildAttack.Barrel>();
            Canvas("UIRoot");
            Canvas("FlotageRoot");
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            GameObject enter = new GameObject("GameEnter", typeof(WildAttack.ValsaNiaController));
            Set(enter.AddComponent<WildAttack.GameEnter>(), "initGameType", twoPlayers ? WildAttack.GameTypeEnum.LocalTwoPlayer : WildAttack.GameTypeEnum.SinglePlayer);
            // After the game's controller, which lets go of it as the scene unloads.
            new GameObject("CameraToLook", typeof(CameraToLook));
        }

        // A row of icons after a first child that the code skips.
        static RectTransform Icons(GameObject parent, string name, int count)
        {
            GameObject row = Child(parent, name);
            for (int i = 0; i < count; i++)
            {
                Child(row, "Icon" + i).AddComponent<Image>();
            }
            return (RectTransform)row.transform;
        }

        // A Text that TextAutoLanguage2 fills from the language table's key.
        static Text Label(GameObject parent, string name, string key)
        {
            GameObject go = Child(parent, name);
            Text text = go.AddComponent<Text>();
            Set(go.AddComponent<TextAutoLanguage2>(), "textKey", key);
            return text;
        }
    }
}
