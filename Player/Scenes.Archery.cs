// Archery: the pickers that lead into a game (the mode, roles, online match, hunt and start menus), scene Game (the
// time-limit game and local or online PK on one target face), and the parts that the hunts (Scenes.Archery.Hunt.cs)
// and the split screen (Scenes.Archery.Double.cs) share with it: the bow rig, its arrow and the HUD.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterArchery()
        {
            RegisterPickers();
            RegisterGameViews();
            // Scene Game: the bow rig under GameMgr, the target face on the crosshair's layer, and the HUD with the board
            // over the range.
            EngineHost.RegisterScene("Game", () =>
            {
                GameObject mgr = BowRig();
                Face(Child(new GameObject("GameArea"), "TargetObject/TargetBody"), 6).AddComponent<TargetBody>();
                Hud(mgr);
                Child(GameObject.Find("Canvas"), "Billboard").AddComponent<Billboard>();
                mgr.AddComponent<GameMgr>();
            });
            RegisterHunts();
            RegisterDouble();
            // The recentre countdown of the game scenes (AutoResetView.DoIdentity), on a canvas of its own: the icon that
            // scene Game moves, and a tip for each device (nine axes, infrared gun, infrared bow), hidden until the view
            // picks one, whose {0} is the seconds left.
            EngineHost.RegisterPrefab("Prefabs/Views/AutoResetView", go =>
            {
                Child(go.AddComponent<Canvas>().gameObject, "IconHumanShoot");
                foreach ((string text, string key) in new[] { ("Text", "auto-reset-view_tip"), ("Text-Infrared-Gun", "auto-reset-view_tip_infrared-gun"),
                    ("Text-Infrared", "auto-reset-view_tip_infrared") })
                {
                    Label(Child(go, "FrameTip/" + text, false), key);
                }
            });
            // The split screen's countdown of one player: its frame over that player's half, and the tip in it.
            EngineHost.RegisterPrefab("AutoResetViewNew", go =>
            {
                AutoResetViewNew view = go.GetComponent<AutoResetViewNew>();
                go.AddComponent<Canvas>();
                RectTransform frame = Set(view, "frame", (RectTransform)Child(go, "Frame").transform);
                Set(view, "tipText", Label(frame.gameObject, "Text", "new-user-guider_tip_视角归位-瞄准-infraredD").GetComponent<TextAutoLanguage2>());
            });
            // The hunts' mark to aim at while the countdown runs, on a canvas of its own.
            EngineHost.RegisterPrefab("Prefabs/Views/ChallengeTargetForResetView", go => go.AddComponent<Canvas>());
        }

        static partial void RegisterHunts();
        static partial void RegisterDouble();

        // How a game is picked: the carousel's ModeSelectView (alone, two on this device, online), the roles of a local
        // PK, the online match with its friend list, the start menu and its hunt picker, and the online game picker.
        static void RegisterPickers()
        {
            EngineHost.RegisterPrefab("ModeSelectView", go =>
            {
                ModeSelectView view = go.GetComponent<ModeSelectView>();
                Button(view, "btnSingle", view.OnClick_Single);
                Set(view, "btnLocalPK", Child(go, "btnLocalPK")).AddComponent<Button>().onClick.AddListener(view.OnClick_LocalPK);
                Set(view, "btnNetworkPK", Child(go, "btnNetworkPK")).AddComponent<Button>().onClick.AddListener(view.OnClick_NetworkPK);
                Button(view, "back", view.back);
            });
            // Each player's role: the arrows that step it, its avatar and name.
            EngineHost.RegisterPrefab("RoleSelectView", go =>
            {
                RoleSelectView view = go.GetComponent<RoleSelectView>();
                foreach (string player in new[] { "Player1", "Player2" })
                {
                    GameObject root = Child(go, player);
                    Child(root, "Left").AddComponent<Button>();
                    Child(root, "Right").AddComponent<Button>();
                    Child(root, "AvatarParent/Avatar").AddComponent<Image>();
                    Child(root, "Name").AddComponent<Text>();
                }
                Button(view, "btnStart", view.StartGame);
                Button(view, "back", view.back);
            });
            // The random and friend tabs with their lit masks, the two players' boxes, the match button, and the friend
            // list whose template row carries a PK button.
            EngineHost.RegisterPrefab("PKMatchView", go =>
            {
                PKMatchView view = go.GetComponent<PKMatchView>();
                Set(view, "matchHeadBGList", new[] { Resources.Load<Sprite>("Textures/PKMatch/RandomHeadBG"), Resources.Load<Sprite>("Textures/PKMatch/FriendHeadBG") });
                Set(view, "btnMatchTextures", new[] { Resources.Load<Sprite>("Textures/PKMatch/BtnPicked"), Resources.Load<Sprite>("Textures/PKMatch/BtnPick") });
                foreach (string tab in new[] { "randomObj", "friendObj" })
                {
                    Child(Set(view, tab, Child(go, tab)), "LightMask").transform.parent.gameObject.AddComponent<Button>();
                }
                GameObject box = Set(view, "boxRightObj", Child(go, "boxRightObj"));
                foreach (string player in new[] { "Player1", "Player2" })
                {
                    Child(box, player + "/NameBox/Text").AddComponent<Text>();
                    Child(box, player + "/MatchHeadBG").AddComponent<Image>().gameObject.AddComponent<Button>();
                    Child(box, player + "/MatchHeadBG/Avatar/Sprite").AddComponent<Image>();
                }
                Set(view, "btnMatchObj", Child(go, "btnMatchObj")).AddComponent<Button>();
                GameObject item = Child(go, "FriendSelectView/FrameBox/ScrollView/Viewport/Content/Item");
                Child(item, "Avatar/Sprite").AddComponent<Image>();
                Child(item, "Name").AddComponent<Text>();
                Child(item, "Point").AddComponent<Image>();
                Child(item, "OnlineTip").AddComponent<Text>();
                Child(item, "BtnPK").AddComponent<Image>().gameObject.AddComponent<Button>();
                Child(go, "FriendSelectView/FrameBox/BtnClose").AddComponent<Button>().onClick.AddListener(view.btnEvent_CloseFriendSelectView);
                Button(view, "back", view.Back);
            });
            // Another player's PK invite over any scene: the inviter's avatar and name, the game, and yes and no (the notice
            // wires them itself).
            EngineHost.RegisterPrefab("PKInviteNotice", go =>
            {
                go.AddComponent<RectTransform>();
                GameObject item = Child(go, "Item");
                Child(item, "BtnYes").AddComponent<Button>();
                Child(item, "BtnNo").AddComponent<Button>();
                Child(item, "Avatar/Sprite").AddComponent<Image>();
                Child(item, "Name").AddComponent<Text>();
                Child(item, "Tip").AddComponent<Text>();
            });
            // The start menu's entries: the hunt picker, the time-limit game and a local PK ("Item (1)" is where the
            // new-user guide points).
            EngineHost.RegisterPrefab("GameStartView", go =>
            {
                GameStartView view = go.GetComponent<GameStartView>();
                foreach ((string item, string target) in new[] { ("Item", "闯关"), ("Item (1)", "限时"), ("Item (2)", "PK") })
                {
                    Child(go, "EntryList/" + item).AddComponent<Button>().onClick.AddListener(() => view.GoTo(target));
                }
                Button(view, "back", view.Back);
            });
            // The hunt picker: an entry per game type, the hunts' and the mini games'; which of them show depends on the
            // app's area and on PK (ChallengeOptionView.OnInitView).
            EngineHost.RegisterPrefab("ChallengeOptionView", go =>
            {
                ChallengeOptionView view = go.GetComponent<ChallengeOptionView>();
                foreach ((string item, int gameType) in new[] { ("EntryList/Item0", 3), ("EntryList/Item1", 5), ("EntryList/Item2", 4),
                    ("EntryList/Item3", 13), ("EntryList/Item4", 14), ("BtnFruitMaster", 15) })
                {
                    Child(go, item).AddComponent<Button>().onClick.AddListener(() => view.StartGame(gameType));
                }
                Button(view, "back", view.back);
            });
            // Home's online game picker: archery and the three hunts.
            EngineHost.RegisterPrefab("PKGameOptionView", go =>
            {
                PKGameOptionView view = go.GetComponent<PKGameOptionView>();
                foreach (int gameType in new[] { 1, 3, 4, 5 })
                {
                    Child(go, "Game" + gameType).AddComponent<Button>().onClick.AddListener(() => view.SelectGame(gameType));
                }
                Button(view, "back", view.back);
            });
        }

        // The views that the archery modes open (the HUDs hold only texts, which the engine's fill gives them): the
        // distance picker, the turn intros, the hit number, the rules, the result of a left game, and the settle views.
        static void RegisterGameViews()
        {
            EngineHost.RegisterPrefab("TimeLimitGameDistanceSelectView", go => Child(go, "Layout/Item/Text").AddComponent<Text>().transform.parent.gameObject.AddComponent<Button>());
            foreach (string ready in new[] { "PKGameReadyView", "PKGameReadyView_Challenge" })
            {
                EngineHost.RegisterPrefab(ready, go =>
                {
                    Child(go, "Panel/Avatar/Sprite").AddComponent<Image>();
                    Child(go, "Panel/Name").AddComponent<Text>();
                    Child(go, "Mask", false).AddComponent<Image>();
                    Child(go, "Panel", false);
                    if (go.name == "PKGameReadyView")
                    {
                        Child(go, "Round", false).AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>();
                    }
                });
            }
            EngineHost.RegisterPrefab("HitTargetNumber", go => Set(go.GetComponent<HitTargetNumber>(), "numberText", go.AddComponent<Text>()));
            // The rules, a page a click: the time-limit game's and the PK's.
            EngineHost.RegisterPrefab("GameRuleView", go =>
            {
                GameRuleView view = go.GetComponent<GameRuleView>();
                view.rule1 = new[] { 1000, 1001 };
                view.rule2 = new[] { 2000, 2001, 2002, 2003 };
                Child(go, "BG").AddComponent<Image>().gameObject.AddComponent<Button>().onClick.AddListener(view.Click);
                Child(go, "BG/Panel/Content").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>();
            });
            // The result of a left game, on a canvas of its own that sorts over the game.
            EngineHost.RegisterPrefab("GameResultView", go =>
            {
                GameResultView view = go.GetComponent<GameResultView>();
                go.AddComponent<Canvas>();
                Set(view, "gameName", Child(go, "gameName").AddComponent<Text>()).gameObject.AddComponent<TextAutoLanguage2>();
                Button(view, "back", view.OnClick_Back);
            });
            EngineHost.RegisterPrefab("TimeLimitGameSettleView", go =>
            {
                TimeLimitGameSettleView view = go.GetComponent<TimeLimitGameSettleView>();
                foreach (string text in new[] { "StarNumber", "Score", "HighestScore" })
                {
                    Child(go, text).AddComponent<Text>();
                }
                Button(view, "BtnAgain", view.TryAgain);
                Button(view, "BtnHome", view.BackHome);
            });
            EngineHost.RegisterPrefab("PKGameSettleView", go =>
            {
                PKGameSettleView view = go.GetComponent<PKGameSettleView>();
                PKSettle(go, view.TryAgain, view.BackHome);
            });
        }

        // Each player's win and draw marks and match score (children counted from 1), and the again and home buttons.
        static void PKSettle(GameObject go, UnityEngine.Events.UnityAction again, UnityEngine.Events.UnityAction home)
        {
            for (int i = 1; i <= 2; i++)
            {
                Child(go, "Win" + i);
                Child(go, "Draw" + i);
                Child(go, "Score" + i + "/Text").AddComponent<Text>();
            }
            Child(go, "BtnAgain").AddComponent<Button>().onClick.AddListener(again);
            Child(go, "BtnHome").AddComponent<Button>().onClick.AddListener(home);
        }

        // A game's bow rig: GameMgr (its component added last, by the scene) over the bow camera, which holds the
        // scope and the bow; the bow shoots copies of the arrow. The aim that the device turns, and the screen UI.
        static GameObject BowRig()
        {
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            Canvas("Canvas");
            new GameObject("CameraToLook", typeof(CameraToLook));
            GameObject mgr = new GameObject("GameMgr");
            GameObject camera = Child(mgr, "BowCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<BowCamera>();
            Child(camera, "Scope");
            ArmBow bow = Bow<ArmBow>(Child(camera, "ArmBow"));
            bow.bullet = bow.arrow;
            return mgr;
        }

        // A bow with its arm's and bow's animations and the arrow it shoots.
        static T Bow<T>(GameObject go) where T : Component
        {
            T bow = go.AddComponent<T>();
            foreach (string player in new[] { "AP_arm", "AP_bow" })
            {
                Set(bow, player, Clips(Child(go, player)).AddComponent<AnimationPlayer>());
            }
            Set(bow, "arrow", ArrowTemplate());
            return bow;
        }

        // The legacy clips an AnimationPlayer plays (blank clips end at once).
        static GameObject Clips(GameObject go)
        {
            Set(go.AddComponent<Animation>(), "m_Animations", Enumerable.Range(0, 8).Select(i => new AnimationClip { name = "clip" + i }).ToList());
            return go;
        }

        // The arrow that a bow copies for each shot, with the head, effects, crater and camera its code finds; kept
        // hidden in the scene as the prefab's stand-in.
        static GameObject ArrowTemplate()
        {
            GameObject arrow = new GameObject("Arrow");
            Child(arrow, "Head/_hunse_jian");
            Child(arrow, "Head/EF_kuosanquan/kuosan").AddComponent<ParticleSystemRenderer>();
            Child(arrow, "Head/EF_kuosanquan/kuosan (1)").AddComponent<ParticleSystemRenderer>();
            Child(arrow, "Head/EF_baodian");
            Child(arrow, "EF_tuowei/Trail").AddComponent<TrailRenderer>();
            Child(arrow, "EF_tuowei_bullet/GB_flame_FX_1");
            Child(arrow, "Crater");
            Child(arrow, "Camera", false).AddComponent<Camera>();
            arrow.AddComponent<ArrowLightSick>();
            arrow.SetActive(false);
            return arrow;
        }

        // The crosshair in the middle of the screen, seen through the bow camera, and the HUD: back, rules, scope, multiplier, recentre, crosshair,
        // the second recentre, and the target close-up with its toggle.
        static void Hud(GameObject mgr)
        {
            GameObject canvas = GameObject.Find("Canvas");
            GameObject crossHair = Child(canvas, "CrossHair");
            crossHair.AddComponent<Image>();
            // A gun's crosshair picture, which the scope swaps for the crosshair's own.
            crossHair.AddComponent<SwitchCrossHair>().crossHairSprite = Resources.Load<Sprite>("Textures/GunCrossHair");
            CrossHair hair = crossHair.AddComponent<CrossHair>();
            hair.crosshairTran = hair.transform;
            hair.mainCamera = mgr.GetComponentInChildren<Camera>();
            GameObject hud = Child(canvas, "GameAssistUI");
            foreach (string button in new[] { "Button0", "Button1", "Button2", "Button3", "Button4", "Button5", "Button6", "Button10" })
            {
                Child(hud, button).AddComponent<Image>().gameObject.AddComponent<Button>();
            }
            Child(hud, "TargetView").AddComponent<TargetView>();
            hud.AddComponent<GameAssistUI>();
        }

        // A target face on that crosshair layer: its centre, its edge 0.6 out, and the red circle that marks an aimed
        // hit; the collider is a large sphere behind it, so the face is flat to within a millimetre.
        static GameObject Face(GameObject body, int layer)
        {
            SphereCollider collider = body.AddComponent<SphereCollider>();
            collider.radius = 50;
            collider.center = new Vector3(0, 0, 50);
            body.layer = layer;
            Child(body, "CenterPoint");
            Child(body, "SidePoint").transform.localPosition = new Vector3(0.6f, 0, 0);
            Child(body, "RedCircle", false);
            return body;
        }
    }
}
