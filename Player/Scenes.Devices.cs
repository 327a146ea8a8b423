// The device screens' prefabs: the device screen with a slot for each player, the bow and gun pickers, the guide that
// connects the picked model, the gyroscope and magnetometer guides that follow it, and the calibration view that a
// game opens for a 9-axis bow.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterDevices()
        {
            EngineHost.RegisterPrefab("DeviceViewInfrared", DeviceViewInfrared);
            // The pickers' buttons, in the order of the models they set.
            EngineHost.RegisterPrefab("SmartArcheryView", go => Picker(go, go.GetComponent<SmartArcheryView>().OnClick_Back, "HOUYI", "HOUYI2", "ARTEMIS", "HOUYIPro", "ARTEMISPro", "HOUYI3"));
            EngineHost.RegisterPrefab("SmartGunView", go => Picker(go, go.GetComponent<SmartGunView>().OnClick_Back, "PistolM9", "PistolM17", "RifleM416"));
            // The infrared tip shows only when a picker asks for it.
            EngineHost.RegisterPrefab("ConnectGuidanceView", go => Child(go, "textipInfrared", false));
            // The gyroscope and magnetometer guides: the button whose label tells the progress, and a layout for the
            // ARTEMIS and one for the other models.
            EngineHost.RegisterPrefab("GyrGuidanceView", go =>
            {
                GyrGuidanceView view = go.GetComponent<GyrGuidanceView>();
                Label(Child(Set(view, "btnGyrCalibrate", Child(go, "btnGyrCalibrate").AddComponent<Button>()).gameObject, "Text"), "Gyro_Initialization");
                Child(go, "BtnNext").AddComponent<Button>();
                Button(view, "BtnBack", view.OnClick_Back);
                Set(view, "layouts", Layouts(go));
            });
            EngineHost.RegisterPrefab("MagGuidanceView", go =>
            {
                MagGuidanceView view = go.GetComponent<MagGuidanceView>();
                Label(Child(Set(view, "btnMagCalibrate", Child(go, "btnMagCalibrate").AddComponent<Button>()).gameObject, "Text"), "Mag_Initialization");
                Set(view, "prefab_MagInterferenceTipView", Resources.Load<GameObject>("Prefabs/Views/MagInterferenceTipView"));
                Button(view, "BtnBack", view.OnClick_Back);
                Set(view, "layouts", Layouts(go));
            });
            EngineHost.RegisterPrefab("MagInterferenceTipView", go => go.AddComponent<Canvas>());
            EngineHost.RegisterPrefab("DeviceCalibrateView", DeviceCalibrateView);
        }

        // The device screen: the model buttons (bow, gun), the actions on the chosen slot (infrared calibration,
        // connect, disconnect, add the second player, switch device), a slot for each player, none chosen yet, and the
        // bow's calibrations.
        static void DeviceViewInfrared(GameObject go)
        {
            DeviceViewInfrared view = go.GetComponent<DeviceViewInfrared>();
            GameObject connect1 = Set(view, "Connect1Parent", Child(go, "Connect1Parent"));
            Set(view, "smartConnect1Buttons", new[] { "Bow", "Gun" }.Select(name => Option(connect1, name)).ToList());
            GameObject connect2 = Set(view, "Connect2Parent", Child(go, "Connect2Parent"));
            Set(view, "smartConnect2Buttons", new[] { "InfraredCalibrate", "Connect", "Disconnect", "AddPlayer", "SwitchDevice" }.Select(name => Option(connect2, name)).ToList());
            Set(view, "smartArcheryBg", Sprites("Textures/Device/OptionBg", 2).ToList());
            view.horizontalLayoutGroup = Child(go, "Items").AddComponent<HorizontalLayoutGroup>();
            Set(view, "deviceViewItems", new[] { BluetoothPlayer.FIRST_PLAYER, BluetoothPlayer.SECOND_PLAYER }.Select(player =>
            {
                DeviceView_ItemShow item = Child(view.horizontalLayoutGroup.gameObject, player.ToString()).AddComponent<DeviceView_ItemShow>();
                Set(item, "bluetoothPlayer", player);
                Set(item, "deviceIndex", (int)player);
                Set(item, "selectPanel", Child(item.gameObject, "selectPanel").AddComponent<Image>()).enabled = false;
                Set(item, "btnBg", Child(item.gameObject, "btnBg").AddComponent<Image>().gameObject.AddComponent<Button>());
                Set(item, "betteryBar", Child(item.gameObject, "betteryBar")).AddComponent<Image>();
                Set(item, "betteryValue", Child(item.gameObject, "betteryValue")).AddComponent<Text>();
                Set(item, "bowBgs", Sprites("Textures/Device/Bow", 2));
                Set(item, "gunBgs", Sprites("Textures/Device/Gun", 3));
                return item;
            }).ToList());
            Button(view, "ItemInfo/BowOptions/GyrCalibrate", view.OnClick_GyrCalibrate);
            Button(view, "ItemInfo/BowOptions/MagCalibrate", view.OnClick_MagCalibrate);
            Button(view, "BtnBack", view.OnClick_Back);
        }

        // An option button of the device screen: its background, icon, title and arrow.
        static Button Option(GameObject parent, string name)
        {
            GameObject option = Child(parent, name);
            option.AddComponent<Image>();
            Child(option, "icon").AddComponent<Image>();
            Child(option, "title").AddComponent<Text>();
            Child(option, "arrow").AddComponent<Image>();
            return option.AddComponent<Button>();
        }

        // A model picker: a button a model, each with its arrow and title, the arrows and the line material that
        // marks the picked one, and the back button.
        static void Picker(GameObject go, UnityEngine.Events.UnityAction back, params string[] models)
        {
            VelnoVel.ViewBase view = go.GetComponent<VelnoVel.ViewBase>();
            Set(view, "smartArcheryButtons", models.Select(model =>
            {
                GameObject button = Child(go, model);
                button.AddComponent<Image>();
                Child(button, "right/arrow").AddComponent<Image>();
                Child(button, "right/title").AddComponent<Text>().text = model;
                return button.AddComponent<Button>();
            }).ToList());
            Set(view, "arrowImages", Sprites("Textures/Device/Arrow", 2));
            Set(view, "lineMaterial", Resources.Load<Material>("Materials/Device/Line"));
            Button(view, "BtnBack", back);
        }

        static List<GameObject> Layouts(GameObject go)
        {
            return new List<GameObject> { Child(go, "Layout"), Child(go, "LayoutArtemis") };
        }

        static Sprite[] Sprites(string path, int count)
        {
            return Enumerable.Range(0, count).Select(i => Resources.Load<Sprite>(path + i)).ToArray();
        }

        // A Text whose TextAutoLanguage2 fills it from the language table's key.
        static void Label(GameObject go, string key)
        {
            go.AddComponent<Text>();
            Set(go.AddComponent<TextAutoLanguage2>(), "textKey", key);
        }

        // The calibration view, on a canvas of its own: the gyroscope page ("Gyr") with its button and progress, the
        // magnetometer page ("Mag") with its reset button, progress and results, and the guide's back, next and finish.
        static void DeviceCalibrateView(GameObject go)
        {
            DeviceCalibrateView view = go.GetComponent<DeviceCalibrateView>();
            go.AddComponent<Canvas>();
            go.AddComponent<GraphicRaycaster>();
            GameObject gyr = Child(go, "Gyr");
            Set(view, "btnGyrCalibrate", Child(gyr, "Button").AddComponent<Image>().gameObject.AddComponent<Button>());
            Child(gyr, "Button/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>();
            Set(view, "progressGyrCalibrate", Child(gyr, "progressGyrCalibrate").AddComponent<Text>());
            GameObject mag = Child(go, "Mag");
            Set(view, "magReset", Child(mag, "MagReset")).AddComponent<Button>();
            Child(mag, "MagReset/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>();
            Set(view, "progressMagCalibrate", Child(mag, "progressMagCalibrate").AddComponent<Text>());
            Set(view, "magTipOk", Child(mag, "magTipOk"));
            Set(view, "magTipOk2", Child(mag, "magTipOk2"));
            Set(view, "prefab_MagInterferenceTipView", Resources.Load<GameObject>("Prefabs/Views/MagInterferenceTipView"));
            Set(view, "btnBack", Child(go, "BtnBack").AddComponent<Button>());
            Set(view, "btnNext", Child(go, "BtnNext").AddComponent<Button>());
            Set(view, "btnFinish", Child(go, "BtnFinish").AddComponent<Button>());
        }
    }
}
