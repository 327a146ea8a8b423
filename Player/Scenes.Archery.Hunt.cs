// Scene GameChallenge, the hunts: the bow rig and HUD of scene Game; under GameMgr the views that the modes open (hidden
// until then), the pheasants' fly plane and trees, the wolves' grid and the stones they wake; under Animals the hidden
// pheasant, wolf and rabbit that the modes copy, each with its hit parts on the crosshair's layer.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterHunts()
        {
            EngineHost.RegisterScene("GameChallenge", () =>
            {
                GameObject mgr = BowRig();
                Hud(mgr);
                Child(mgr, "StoneObstacle", false);
                // A wolf's bite reddens the screen and blurs the bow camera's view.
                Child(View(mgr, "ScreenInjured"), "Image").AddComponent<Image>();
                mgr.transform.Find("BowCamera").gameObject.AddComponent<UnityStandardAssets.ImageEffects.Blur>();
                HuntViews(mgr);
                // The pheasants' fly plane and their two trees (radius 1), 14 m out either side of the line of fire.
                Child(mgr, "FlyPlane").transform.localPosition = new Vector3(0, 1, 0);
                GameObject trees = Child(mgr, "Trees");
                foreach ((string name, float x) in new[] { ("Tree0", -4f), ("Tree1", 4f) })
                {
                    Transform tree = Child(trees, name).transform;
                    tree.position = new Vector3(x, 0, 14);
                    tree.localScale = new Vector3(2, 6, 2);
                }
                trees.AddComponent<TreeAreaRecorder>();
                // The wolves' ground: a grid of standing points from 12 to 26 m out, and the points they run back to.
                GameObject grid = Child(mgr, "WolfActGrid", false);
                Child(grid, "RunBackPoint0").transform.position = new Vector3(-3, 0, 14);
                Child(grid, "RunBackPoint1").transform.position = new Vector3(3, 0, 14);
                string cells = string.Join("\\n", Enumerable.Range(0, 8).Select(r => string.Join(" ", Enumerable.Range(-3, 7).Select(c => $"{c * 1.2f}_0_{12 + 2 * r}"))));
                Set(grid.AddComponent<WolfActGrid>(), "jsonText", new TextAsset("{\"posMatrix\":\"" + cells + "\"}"));
                Animals();
                // The ground the animals stand on, which stops an arrow that misses them: a sphere so large that it is
                // flat to within 5 cm over the range.
                SphereCollider ground = new GameObject("Ground").AddComponent<SphereCollider>();
                ground.radius = 10000;
                ground.center = new Vector3(0, -10000.2f, 0);
                mgr.AddComponent<GameMgr>();
            });
        }

        // The level picker (a button per level with its locked, passed and current icons), the HUD's counts, the settle
        // view (win, fail, and again, next level and home), and the two players' board of a PK.
        static void HuntViews(GameObject mgr)
        {
            GameObject select = View(mgr, "HuntGameSelectLevelView");
            for (int i = 1; i <= 5; i++)
            {
                GameObject level = Child(select, "Level" + i);
                level.AddComponent<Button>();
                Child(level, "Icon0");
                Child(level, "Icon1");
                Child(level, "Icon2").AddComponent<Image>();
            }
            HuntGameSelectLevelView picker = select.AddComponent<HuntGameSelectLevelView>();
            Button(picker, "btnBack", picker.OnClick_Back);
            GameObject view = View(mgr, "HunterGameView");
            foreach (string part in new[] { "CountBgArrows", "TimeBG", "HpBase" })
            {
                Child(view, part);
            }
            view.AddComponent<HunterGameView>();
            GameObject settle = View(mgr, "HunterGameSettleView");
            Child(settle, "Win");
            Child(settle, "Fail");
            foreach (string button in new[] { "Btns/Btn1", "Btns/Btn2", "Btns/Btn3" })
            {
                Child(settle, button).AddComponent<Button>();
            }
            settle.AddComponent<HunterGameSettleView>();
            GameObject pk = View(mgr, "HunterGameView_LocalPK");
            Child(pk, "CurrentPlayer/Avatar").AddComponent<Image>();
            Child(pk, "CurrentPlayer/Name").AddComponent<Text>();
            Child(pk, "CurrentPlayer/Progress").AddComponent<Image>();
            Child(pk, "CurrentPlayer/Time").AddComponent<Text>();
            for (int i = 0; i < 2; i++)
            {
                GameObject item = Child(pk, "ScoreBox/Item" + i);
                Child(item, "Avatar/Sprite").AddComponent<Image>();
                Child(item, "Name").AddComponent<Text>();
                Child(item, "Score").AddComponent<Text>();
                Child(item, "IconDie");
                Child(item, "MaskDie");
            }
            pk.AddComponent<HunterGameView_LocalPK>();
        }

        // A hidden screen under GameMgr, on a canvas of its own.
        static GameObject View(GameObject mgr, string name)
        {
            GameObject view = Child(mgr, name, false);
            view.AddComponent<Canvas>();
            return view;
        }

        // The hidden animals the modes copy: a pheasant (head, body, wing), a wolf and a rabbit (head, body, leg) with
        // their animations, mesh and colours.
        static void Animals()
        {
            GameObject animals = new GameObject("Animals");
            GameObject yeji = Child(animals, "Yeji", false);
            Parts(yeji, ("Head", 0.2f), ("Body", 0f), ("Wing", -0.25f));
            yeji.AddComponent<Yeji>();
            GameObject wolf = Walker(Child(animals, "Wolf", false), ("Head", 0.7f), ("Body", 0.4f), ("Leg", 0.1f));
            Set(wolf.AddComponent<Wolf>(), "materials", Materials(2));
            Set(wolf.GetComponent<Wolf>(), "outlineMaterials", Materials(2));
            GameObject rabbit = Walker(Child(animals, "Rabbit", false), ("Head", 0.6f), ("Body", 0.3f), ("Leg", 0f));
            Set(rabbit.AddComponent<Rabbit>(), "materials", Materials(3));
        }

        // An animal that walks the ground: its agent, animations and mesh, and its hit parts.
        static GameObject Walker(GameObject animal, params (string name, float y)[] parts)
        {
            animal.AddComponent<NavMeshAgent>();
            Clips(animal).AddComponent<AnimationPlayer>();
            Child(animal, "Mesh").AddComponent<SkinnedMeshRenderer>();
            Parts(animal, parts);
            return animal;
        }

        static Material[] Materials(int count)
        {
            return Enumerable.Range(0, count).Select(_ => new Material(Shader.Find("Standard"))).ToArray();
        }

        // An animal's hit parts, one above the other, on the crosshair's layer.
        static void Parts(GameObject animal, params (string name, float y)[] parts)
        {
            foreach ((string part, float y) in parts)
            {
                GameObject go = Child(animal, "TargetAnimalPart_" + part);
                go.transform.localPosition = new Vector3(0, y, 0);
                go.AddComponent<SphereCollider>().radius = 0.1f;
                go.layer = 6;
            }
        }
    }
}
