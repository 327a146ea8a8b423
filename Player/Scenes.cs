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
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Components;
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

            EngineHost.RegisterPrefab("LogReporter", go => go.AddComponent<Reporter>());
            foreach (string view in new[] { "CursorUIView", "TrainTaskInfoUIView", "ExecuteTrainUIView", "SettingUIView",
                "MainScreenUIView", "TacticalModeSettingUIView", "TrainTaskDetailUIView" })
            {
                EngineHost.RegisterPrefab(view, UIView);
            }
            EngineHost.RegisterPrefab("SphereTarget", SphereTarget);
            EngineHost.RegisterPrefab("SmallSphereTarget", SphereTarget);
            EngineHost.RegisterPrefab("SpiderObj", go => Child(go, "Spider"));
            // The roaming humanoid of EnemyTide walks with an agent; Mozambique's asks for two body hits, then the head, and
            // a part counts once, so it has two body parts, in the order asked.
            EngineHost.RegisterPrefab("AIHumanoidShotTarget", go =>
            {
                go.AddComponent<NavMeshAgent>();
                Humanoid(go, ("Body", HumanoidPartType.Body, 1.1f, 0.3f), ("Head", HumanoidPartType.Head, 1.65f, 0.15f));
            });
            EngineHost.RegisterPrefab("MozambiqueHumanoidShotTarget", go =>
            {
                go.GetComponent<MozambiqueHumanoidShotTarget>().m_NeedOrder.AddRange(new[] { HumanoidPartType.Body, HumanoidPartType.Body, HumanoidPartType.Head });
                Humanoid(go, ("Chest", HumanoidPartType.Body, 1.3f, 0.2f), ("Belly", HumanoidPartType.Body, 0.9f, 0.2f), ("Head", HumanoidPartType.Head, 1.65f, 0.15f));
            });
            // A drill in the list: its name from the string table, a button and its icon.
            EngineHost.RegisterPrefab("TrainTaskItem", go =>
                go.GetComponent<ShotSimulator.UI.TrainTaskItem>().m_Localize = Child(go, "NameText").AddComponent<Text>().gameObject.AddComponent<LocalizeStringEvent>());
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

        // A reference the scene file holds in a private serialized field, the class's own or a base class's.
        static T Set<T>(Component owner, string field, T value)
        {
            FieldInfo info = null;
            for (Type type = owner.GetType(); info == null; type = type.BaseType) info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            info.SetValue(owner, value);
            return value;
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

        // A humanoid on its feet: its hit parts (spheres one above the other on the shot layer, each with its type), a
        // health bar over its head on a canvas that faces the camera, and the pieces it breaks into, hidden till then.
        static void Humanoid(GameObject go, params (string name, HumanoidPartType type, float y, float radius)[] parts)
        {
            HumanoidShotTarget target = go.GetComponent<HumanoidShotTarget>();
            List<HumanoidPartShotTarget> hitParts = new List<HumanoidPartShotTarget>();
            foreach ((string name, HumanoidPartType type, float y, float radius) in parts)
            {
                GameObject part = Child(go, name);
                part.transform.localPosition = new Vector3(0, y, 0);
                part.AddComponent<SphereCollider>().radius = radius;
                part.layer = LayerMask.NameToLayer("ShotTarget");
                hitParts.Add(part.AddComponent<HumanoidPartShotTarget>());
                Set(hitParts[^1], "m_HumanoidPartType", type);
            }
            Set(target, "m_HumanoidParts", hitParts);
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.transform.SetParent(go.transform, false);
            canvas.transform.localPosition = new Vector3(0, 2.1f, 0);
            Set(target, "m_Canvas", canvas.AddComponent<Canvas>()).renderMode = RenderMode.WorldSpace;
            Slider bar = Set(target, "healthBar", Child(canvas, "HealthBar").AddComponent<Slider>());
            target.healthBarImage = Child(bar.gameObject, "Fill").AddComponent<Image>();
            GameObject fragment = Child(go, "BrokenFragment", false);
            for (int i = 0; i < 4; i++) Child(fragment, "Piece" + i);
            Set(target, "brokenFragment", fragment);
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
