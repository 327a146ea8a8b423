// The scenes and prefabs of the start, standing for the scene and prefab files the repo doesn't have: each scene
// that the code loads gets its root objects with the game classes that drive it, an EventSystem, the camera
// tagged MainCamera and a screen Canvas; the engine stand-in fills their serialized references. Prefabs get what
// their users take from them that the fill can't know: objects found by name, lists, data and wired buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ProjectBase.UI;
using ShotSimulator.Target;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene("Entry", () =>
            {
                new GameObject("EventSystem", typeof(EventSystem));
                Canvas("Canvas");
                Canvas("CanvasLogo");
                new GameObject("Entry", typeof(Entry));
            });
            EngineHost.RegisterScene("Login", () =>
            {
                GameObject canvas = Root("Canvas", typeof(LoginMgr));
                LoginMgr mgr = canvas.GetComponent<LoginMgr>();
                LoginView login = Set(mgr, "loginView", Child(canvas, "LoginView").AddComponent<LoginView>());
                Button(login, "Login", login.OnClick_Login);
                Button(login, "Register", login.OnClick_Register);
                Button(login, "RetrievePassword", login.OnClick_RetrievePassword);
                // The register form and its agreement popup start hidden: opening the form opens the popup.
                Set(mgr, "registerView", RegisterView(Child(canvas, "RegisterView", false)));
                AgreementPopup popup = Child(canvas, "AgreementPopup", false).AddComponent<AgreementPopup>();
                Button(popup, "Agree", popup.OnClick_Agree);
                Button(popup, "Disagree", popup.OnClick_Disagree);
            });
            Scene("Home", typeof(HomeMgr));
            Scene("Game", typeof(GameMgr));
            Scene("GameChallenge", typeof(GameMgr));
            Scene("GameDouble", typeof(GameController));
            // The Shot Simulator: the sniper camera under the main camera, the UI manager with a layer for each
            // view layer, the virtual mouse, and the environment scene that the drills add.
            EngineHost.RegisterScene("ShotSimulatorScene", () =>
            {
                Root("Main", typeof(ShotSimulator.Main));
                Child(GameObject.Find("Main Camera"), "SnipeCamera").AddComponent<Camera>();
                GameObject ui = Canvas("UIManager");
                ui.AddComponent<UIManager>();
                foreach (UIViewLayer layer in new[] { UIViewLayer.BackGround, UIViewLayer.Base, UIViewLayer.Popup, UIViewLayer.Top, UIViewLayer.Debug })
                {
                    Child(ui, layer.ToString()).AddComponent<UIViewLayerController>().viewLayer = layer;
                }
                new GameObject("VirtualMouse", typeof(VirtualMouse));
            });
            EngineHost.RegisterScene("ShotSimulatorEnvironment", () => { });
            RegisterHome();
            RegisterAccount();
            RegisterInfrared();
            RegisterDevices();
            RegisterArchery();
            RegisterMiniGames();

            EngineHost.RegisterPrefab("HomeView", HomeView);
            EngineHost.RegisterPrefab("InfraredDemo", InfraredDemo);
            EngineHost.RegisterPrefab("LogReporter", go => go.AddComponent<Reporter>());
            // The confirm dialog: ModalConfirmView.Show adds the class itself, so the prefab holds only the frame.
            EngineHost.RegisterPrefab("ModalConfirmView", go =>
            {
                UnityEngine.Object.DestroyImmediate(go.GetComponent<ModalConfirmView>());
                Child(go, "Frame/Text").AddComponent<Text>();
                Child(go, "Frame/BtnConfirm").AddComponent<Button>();
                Set(Child(go, "Frame/BtnConfirm/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>(), "textKey", "common_confirm");
            });
            // The puzzle that guards sending a code: labels, the success mask, the piece and its drag bar.
            EngineHost.RegisterPrefab("ValidateJigsawView", go =>
            {
                go.AddComponent<RectTransform>();
                Child(go, "Frame/Label").AddComponent<Text>();
                Child(go, "Frame/Tip").AddComponent<Text>();
                Child(go, "Frame/MaskValidateOK/Text").AddComponent<Text>();
                Child(go, "Frame/MaskValidateOK", false);
                Child(go, "Frame/Jigsaw").AddComponent<Image>().gameObject.AddComponent<VelnoVel.UI.ValidateJigsaw>();
                ((RectTransform)Child(go, "Frame/DragBar").transform).sizeDelta = new Vector2(300, 40);
                ((RectTransform)Child(go, "Frame/DragBar/Handle").AddComponent<VelnoVel.UI.ValidateJigsawDragBar>().transform).sizeDelta = new Vector2(40, 40);
            });
            // The infrared camera's view on PC: the screen locator and the PC camera.
            EngineHost.RegisterPrefab("WebCameraView_Pc", go =>
            {
                go.AddComponent<ScreenLocate>();
                go.AddComponent<CALRAREXWebCamera>();
            });
            foreach (string view in new[] { "CursorUIView", "TrainTaskInfoUIView", "ExecuteTrainUIView", "SettingUIView",
                "MainScreenUIView", "TacticalModeSettingUIView", "TrainTaskDetailUIView" })
            {
                EngineHost.RegisterPrefab(view, UIView);
            }
            EngineHost.RegisterPrefab("SphereTarget", SphereTarget);
            EngineHost.RegisterPrefab("SmallSphereTarget", SphereTarget);
            EngineHost.RegisterPrefab("SpiderObj", go => Child(go, "Spider"));
            // A metric's row on the settlement screen: its name from the string table and its value.
            EngineHost.RegisterPrefab("MetricsItem", go =>
            {
                Child(go, "MetricsTypeText").AddComponent<Text>().gameObject.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
                Child(go, "ValueText").AddComponent<Text>();
            });
        }

        // Each area's scenes and prefabs, in a file of its own (Scenes.<Area>.cs); they come after the ones above, so
        // an area's registration of a name stands.
        static partial void RegisterHome();
        static partial void RegisterAccount();
        static partial void RegisterInfrared();
        static partial void RegisterDevices();
        static partial void RegisterArchery();
        static partial void RegisterMiniGames();

        static void Scene(string name, Type driver)
        {
            EngineHost.RegisterScene(name, () => Root(driver.Name, driver));
        }

        // An EventSystem, the camera tagged MainCamera, a screen Canvas, and the object that carries the scene's
        // driver (the Canvas itself when it is named "Canvas"); gives that object.
        static GameObject Root(string name, Type driver)
        {
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            GameObject canvas = Canvas("Canvas");
            GameObject go = name == "Canvas" ? canvas : new GameObject(name);
            go.AddComponent(driver);
            return go;
        }

        static GameObject Canvas(string name)
        {
            return new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
        }

        // The object at that path under the parent ("Frame/Text"), made where missing; UI under UI.
        static GameObject Child(GameObject parent, string path, bool active = true)
        {
            foreach (string name in path.Split('/'))
            {
                Transform found = parent.transform.Find(name);
                if (found == null)
                {
                    found = new GameObject(name, parent.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes).transform;
                    found.SetParent(parent.transform, false);
                }
                parent = found.gameObject;
            }
            parent.SetActive(active);
            return parent;
        }

        // A button that runs the handler the scene file wires to it.
        static void Button(Component parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            Child(parent.gameObject, name).AddComponent<Button>().onClick.AddListener(onClick);
        }

        // A reference the scene file holds in a private serialized field.
        static T Set<T>(Component owner, string field, T value)
        {
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
            return value;
        }

        // The register form as RegisterView finds its parts: fields with a label "Text" and an input
        // "GameObject/InputField" (with a "Placeholder") or an input "InputField", the code's send button and
        // picture, the gender toggles, the agreement box, the buttons and the puzzle that guards sending a code.
        static RegisterView RegisterView(GameObject go)
        {
            RegisterView view = go.AddComponent<RegisterView>();
            foreach (string part in new[] { "registerInUser", "registerInPhone", "registerInCaptcha" })
            {
                GameObject field = Set(view, part, Child(go, part));
                Child(field, "Text").AddComponent<Text>();
                Child(field, "GameObject/InputField").AddComponent<InputField>();
                Child(field, "GameObject/InputField/Placeholder").AddComponent<Text>();
            }
            foreach (string part in new[] { "registerInPWD1", "registerInPWD2", "registerInEmail", "registerInNickname", "registerInBirthday", "registerInLocation" })
            {
                Child(Set(view, part, Child(go, part)), "InputField").AddComponent<InputField>();
            }
            Child(go, "registerInPhone/GameObject/Send/Text").AddComponent<Text>();
            Child(go, "registerInCaptcha/GameObject/Mask/CodeImage").AddComponent<Image>();
            Child(Set(view, "registerInGender", Child(go, "registerInGender")), "ToggleGroup/Male").AddComponent<Toggle>();
            Child(go, "registerInGender/ToggleGroup/Female").AddComponent<Toggle>();
            Set(view, "agreenment", Child(go, "agreenment")).AddComponent<AgreenmentOption>();
            Set(view, "SendBtn", Child(go, "SendBtn").AddComponent<Button>()).onClick.AddListener(view.OnClick_SendCode);
            Set(view, "btnNext", Child(go, "btnNext")).AddComponent<Button>().onClick.AddListener(view.RegisterNext);
            Set(view, "btnSave", Child(go, "btnSave")).AddComponent<Button>().onClick.AddListener(view.RegisterSave);
            Set(view, "_prefabValidateJigsawView", Resources.Load<GameObject>("ValidateJigsawView"));
            return view;
        }

        // Home's page: the two gender icons, the connect button, the battery bars, the top bar's device-mode tabs, the
        // bottom bar's buttons, and the game carousel: a level for each game it offers (the Shot Simulator's is added by
        // HomeView) and the product panel's scroll view.
        static void HomeView(GameObject go)
        {
            HomeView view = go.GetComponent<HomeView>();
            Set(view, "genders", new[] { Child(go, "Gender1"), Child(go, "Gender2") });
            Set(view, "btnConnectBow", Child(go, "btnConnectBow")).AddComponent<Image>().gameObject.AddComponent<Button>().onClick.AddListener(view.OnClick_ConnectBLE);
            // A tab for each device mode, in the order of their values: its icon, label, button, and the container that
            // the battery icons move into.
            HomeView_TopBarView top = Set(view, "topBarView", Child(go, "topBarView").AddComponent<HomeView_TopBarView>());
            top.topBarButtonInfos = new List<TopBarButtonInfo>();
            foreach (DeviceMode mode in new[] { DeviceMode.BaShou505, DeviceMode.Gun })
            {
                GameObject tab = Child(top.gameObject, mode.ToString());
                Text label = Child(tab, "Text").AddComponent<Text>();
                label.text = mode.ToString();
                top.topBarButtonInfos.Add(new TopBarButtonInfo { Name = mode.ToString(), Icon = Child(tab, "Icon").AddComponent<Image>(), text = label, deviceMode = mode, container = Child(tab, "Container") });
                tab.AddComponent<Image>().gameObject.AddComponent<Button>().onClick.AddListener(() => top.onChangeType((int)mode));
            }
            HomeView_BottomBarView bottom = Child(go, "BottomBarView").AddComponent<HomeView_BottomBarView>();
            foreach ((string icon, UnityEngine.Events.UnityAction onClick) in new (string, UnityEngine.Events.UnityAction)[] { ("IconConnect", bottom.GoToConnect),
                ("IconGuider", bottom.GoToGuider), ("IconFriend", bottom.GoToFriends), ("IconRank", bottom.GoToRanking), ("IconSetUp", bottom.GoToSetup) })
            {
                Child(bottom.gameObject, icon).AddComponent<Image>().gameObject.AddComponent<Button>().onClick.AddListener(onClick);
            }
            Set(view, "betteryBar", Child(go, "betteryBar")).AddComponent<Image>();
            Set(view, "betteryBar2", Child(go, "betteryBar2")).AddComponent<Image>();
            HomeView_ChallengeOption options = Set(view, "challengeOption", Child(go, "challengeOption").AddComponent<HomeView_ChallengeOption>());
            options.levelInfos = new List<LevelInfo>();
            foreach ((string textId, int gameType) in new[] { ("OlynpicArchery", 1), ("OlynpicArcheryGun", 1), ("HareHunt", 3), ("PheasuntHunt", 4), ("WolfHunt", 5),
                ("LevelDuckHunter", 13), ("LevelWildAttack", 14), ("FruitExpert", 15), ("MovingTarget", 16) })
            {
                options.levelInfos.Add(new LevelInfo(textId, textId, Resources.Load<Sprite>("Textures/GameIcon/" + textId + "_level"), 2, gameType));
            }
            ScrollRect products = Child(options.gameObject, "productsPanel").AddComponent<ScrollRect>();
            products.content = (RectTransform)Child(products.gameObject, "Content").transform;
            Set(options, "productsPanel", products.gameObject.AddComponent<OBVATO.ScrollPanel>());
        }

        // The infrared debug panel: what its Start finds by name, the see button's label, and the full-screen
        // button and calibration text in boxes of their own (their boxes are hidden, not the panel).
        static void InfraredDemo(GameObject go)
        {
            InfraredDemo demo = go.GetComponent<InfraredDemo>();
            Child(go, "Background");
            Child(go, "InfraredCamera");
            Child(go, "SPText").AddComponent<Text>();
            GameObject seeText = Child(Set(demo, "mBtnSee", Child(go, "mBtnSee").AddComponent<Button>()).gameObject, "Text");
            seeText.AddComponent<Text>();
            Set(seeText.AddComponent<TextAutoLanguage2>(), "textKey", "DebugInfrared");
            Set(demo, "cameraObj1", Child(go, "cameraObj1").AddComponent<Button>().transform);
            Set(demo, "toggleButton", Child(go, "FullScreen/toggleButton").AddComponent<Button>());
            Set(demo, "_calibrationFixedText", Child(go, "CalibrationFixed/_calibrationFixedText").AddComponent<Text>());
        }

        // A Shot Simulator view holds its config (Resources/ScriptableObjects/UI); the countdown has a picture a
        // second, and the target colour pickers a toggle for each of the 4 colours.
        static void UIView(GameObject go)
        {
            go.GetComponent<BaseUIView>().uiViewConfig = Resources.Load<SOUIViewConfig>("ScriptableObjects/UI/" + go.name);
            if (go.GetComponent<ShotSimulator.UI.ExecuteTrainUIView>() is ShotSimulator.UI.ExecuteTrainUIView execute)
            {
                execute.countdownTex = new[] { "1", "2", "3" }.Select(n => Resources.Load<Sprite>("Textures/Countdown/" + n)).ToArray();
            }
            if (go.GetComponent<ShotSimulator.UI.TrainTaskInfoUIView>() is ShotSimulator.UI.TrainTaskInfoUIView info) info.targetToggles = Colours(go);
            if (go.GetComponent<ShotSimulator.UI.SettingUIView>() is ShotSimulator.UI.SettingUIView setting) setting.targetToggles = Colours(go);
        }

        static List<Toggle> Colours(GameObject go)
        {
            return Enumerable.Range(0, 4).Select(i => Child(go, "TargetColor" + i).AddComponent<Toggle>()).ToList();
        }

        // A sphere of diameter 1 on layer ShotTarget, which the drills' raycasts look for.
        static void SphereTarget(GameObject go)
        {
            go.AddComponent<SphereShotTarget>();
            go.AddComponent<SphereCollider>().radius = 0.5f;
            go.layer = LayerMask.NameToLayer("ShotTarget");
        }
    }
}
