// Scene GameDouble, the split screen: GameController with the distance picker and the hidden settle view; for each
// player a bow camera with its bow, a crosshair on the game canvas and a target face on that player's crosshair layer
// (6 or 7; the second player's range 100 m to the right); each player's aim (CameraToLook, CameraToLookNew); and the
// HUD's buttons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterDouble()
        {
            EngineHost.RegisterScene("GameDouble", () =>
            {
                new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
                GameObject canvas = Canvas("GameCanvas");
                new GameObject("CameraToLook", typeof(CameraToLook));
                new GameObject("CameraToLookNew", typeof(CameraToLookNew));
                GameObject controller = new GameObject("GameController");
                // The Text goes on Layout/Item/Text and the Button on its parent, Item; this
                // subtree is built before DistanceSelectView is added.
                Child(controller, "DistanceSelectView/Layout/Item/Text").AddComponent<Text>().transform.parent.gameObject.AddComponent<Button>();
                Child(controller, "DistanceSelectView").AddComponent<DistanceSelectView>();
                // The settle view starts hidden; PKSettle adds its win, draw and score children
                // and sends its again and home buttons to this view's handlers.
                GameObject settle = Child(controller, "PKGameSettleView", false);
                PKGameSettleViewNew view = settle.AddComponent<PKGameSettleViewNew>();
                PKSettle(settle, view.OnClick_Again, view.OnClick_Back);
                // Each player's bow camera and bow, stored under field names ending in 1P or 2P.
                // They are set on GameController only after that component is added, at the end of
                // the scene.
                List<(string, object)> fields = new List<(string, object)>();
                AimCrossHair[] hairs = new AimCrossHair[2];
                for (int i = 0; i < 2; i++)
                {
                    // "1P" for i = 0 and "2P" for i = 1. The object names and the field names
                    // built from this must match.
                    string player = (i + 1) + "P";
                    GameObject camera = new GameObject("BowCamera" + player, typeof(Camera));
                    // The camera sits at x = 0 or x = 100, the same x as that player's game area
                    // below.
                    camera.transform.position = new Vector3(100 * i, 0, 0);
                    Child(camera, "Scope");
                    ArmBowDoublePlayer bow = Bow<ArmBowDoublePlayer>(Child(camera, "ArmBow"));
                    // The loop index is cast directly, so the first player gets PlayerType 0 and
                    // the second gets 1.
                    bow.playerType = (PlayerType)i;
                    // bullet points at the same hidden arrow template that Bow assigned to arrow.
                    Set(bow, "bullet", bow.arrow);
                    fields.Add(("bowCameraDoublePlayer" + player, camera.AddComponent<BowCameraDoublePlayer>()));
                    fields.Add(("armBowDoublePlayer" + player, bow));
                    GameObject hair = Child(canvas, "CrossHair" + player);
                    hair.AddComponent<Image>();
                    hairs[i] = hair.AddComponent<AimCrossHair>();
                    hairs[i].crosshairTran = hair.transform;
                    hairs[i].mainCamera = camera.GetComponent<Camera>();
                    // The target face goes on layer 6 for the first player and layer 7 for the
                    // second.
                    GameObject body = Face(Child(new GameObject("GameArea" + player), "TargetObject/TargetBody"), 6 + i);
                    // parent.parent is the GameArea root, so the whole target moves to that
                    // player's x.
                    body.transform.parent.parent.position = new Vector3(100 * i, 0, 0);
                    // The Mark path is created first; its parent, pointSignLastHit, gets the hit
                    // marker that the target body holds.
                    body.AddComponent<TargetBodyNew>().pointSignLastHit = Child(body, "pointSignLastHit/Mark").transform.parent.gameObject.AddComponent<PointSignLastHitNew>();
                }
                // The HUD: back, and for each player the scope, multiplier, crosshair and recentre buttons.
                GameObject hud = Child(canvas, "GameAssistUIDoublePlayer");
                GameAssistUIDoublePlayer assist = hud.AddComponent<GameAssistUIDoublePlayer>();
                foreach (string button in new[] { "btnBack", "btnScaleAim1P", "btnScaleShoot1P", "btnCrosshair1P", "btnDoIdentity1P",
                    "btnScaleAim2P", "btnScaleShoot2P", "btnCrosshair2P", "btnDoIdentity2P" })
                {
                    // Each Button is set on the HUD field that has the same name as its object.
                    Set(assist, button, Child(hud, button).AddComponent<Image>().gameObject.AddComponent<Button>());
                }
                GameController game = controller.AddComponent<GameController>();
                // Index 0 is the first player's crosshair and index 1 the second's.
                game.aimCrossHairs = hairs;
                foreach ((string field, object value) in fields)
                {
                    Set(game, field, value);
                }
            });
            // Each player's hit number, on the game canvas.
            foreach (string number in new[] { "HitTargetNumber0", "HitTargetNumber1" })
            {
                // Both numbers are built the same way: a Text and a HitTargetNumberNew.
                EngineHost.RegisterPrefab(number, go =>
                {
                    go.AddComponent<Text>();
                    go.AddComponent<HitTargetNumberNew>();
                });
            }
        }
    }
}
