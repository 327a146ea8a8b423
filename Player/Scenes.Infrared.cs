// The infrared camera's prefabs: the camera view that locates the screen and the spots (WebCameraView_Pc), the debug
// panel on Home (InfraredDemo), the infrared guide page (Home/InfraredView) and the manual screen positioning view
// with its corner marker (Home/InfraredScreenPositioningView).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterInfrared()
        {
            EngineHost.RegisterPrefab("WebCameraView_Pc", WebCameraView);
            EngineHost.RegisterPrefab("InfraredDemo", InfraredDemo);
            EngineHost.RegisterPrefab("ValsaNia/Prefabs/Views/Home/InfraredView", InfraredView);
            EngineHost.RegisterPrefab("ValsaNia/Prefabs/Views/Home/InfraredScreenPositioningView", InfraredScreenPositioningView);
        }

        // The infrared camera's view on PC: the screen locator and the PC camera; the camera picture (sized to its
        // aspect) with a crosshair for each spot, the full-screen picture shown while the screen is marked by hand,
        // and the full-screen quad that paints the screen black or white while the screen is located (its box
        // "Background" shown only then).
        static void WebCameraView(GameObject go)
        {
            go.AddComponent<RectTransform>();
            ScreenLocate locate = go.AddComponent<ScreenLocate>();
            CALRAREXWebCamera camera = go.AddComponent<CALRAREXWebCamera>();
            RectTransformUtils.MakeRectTransformFullScreen((RectTransform)Child(go, "Background", false).transform);
            Child(go, "Background/Quad").AddComponent<RawImage>();
            RawImage size = camera.rawImageSize = Child(go, "rawImageSize").AddComponent<RawImage>();
            (camera.maintainAspectRatio = size.gameObject.AddComponent<MaintainAspectRatio>()).rawImage = size;
            camera.rawImage = Child(size.gameObject, "rawImage").AddComponent<RawImage>();
            RectTransformUtils.MakeRectTransformFullScreen(camera.rawImage.rectTransform);
            locate.outputRawImages = new List<RawImage> { camera.rawImage };
            locate.CrosshairInCamera = Enumerable.Range(0, 2).Select(i => (RectTransform)Child(camera.rawImage.gameObject, "Crosshair" + i, false).transform).ToList();
            locate.FullScreenImage = Child(go, "FullScreenImage", false).AddComponent<RawImage>();
        }

        // The infrared debug panel: what its Start finds by name, the see button that opens the panel (its boxes
        // "Background" and "InfraredCamera") and its label, the full-screen button and calibration text in boxes of
        // their own (their boxes are hidden, not the panel). The panel holds the locate, reset and aim-centre buttons,
        // the sliders with their value labels, the export and the camera parameter panel that the adjust button
        // opens, where the brightness and contrast sliders are made from the slider prefab. The camera picture
        // (the full-screen button) holds the screen's corner points, the spots' crosshairs and the outlines.
        static void InfraredDemo(GameObject go)
        {
            InfraredDemo demo = go.GetComponent<InfraredDemo>();
            GameObject panel = Child(go, "Background");
            Child(go, "SPText").AddComponent<Text>();
            Set(demo, "mBtnSee", Child(go, "mBtnSee").AddComponent<Button>()).onClick.AddListener(demo.OnClick_See);
            GameObject seeText = Child(go, "mBtnSee/Text");
            seeText.AddComponent<Text>();
            Set(seeText.AddComponent<TextAutoLanguage2>(), "textKey", "DebugInfrared");
            GameObject picture = Child(go, "InfraredCamera/cameraObj1");
            Set(demo, "cameraObj1", picture.AddComponent<Button>().transform);
            Set(demo, "_cameraRender", picture.AddComponent<RawImage>());
            for (int i = 0; i < 4; i++)
            {
                Child(picture, "Points/Point" + i, false);
            }
            Set(demo, "_crosshairsInCamera", Enumerable.Range(0, 2).Select(i => (RectTransform)Child(picture, "Crosshair" + i, false).transform).ToList());
            foreach (string outline in new[] { "CurUILineGenerator", "AutoUILineGenerator", "SemiAutoUILineGenerator", "ManualUILineGenerator" })
            {
                RectTransformUtils.MakeRectTransformFullScreen(Set(demo, outline, Child(picture, outline).AddComponent<CALRAREX.LineGenerator>()).rectTransform);
            }
            Set(demo, "toggleButton", Child(go, "FullScreen/toggleButton").AddComponent<Button>());
            Set(demo, "_calibrationFixedText", Child(go, "CalibrationFixed/_calibrationFixedText").AddComponent<Text>());
            foreach (string button in new[] { "_btnReset", "_btnScreenLocateManual", "_btnScreenLocateManualAuto", "_infraredOffsetBtn1P", "_infraredOffsetBtn2P",
                "exportSelectedButton", "exportAllButton" })
            {
                Set(demo, button, Child(panel, button).AddComponent<Button>());
            }
            foreach ((string name, float max) in new[] { ("_sliderShakeFilter", 20f), ("_sliderCapture", 60f), ("_sliderDelay", 60f), ("_sliderLineWidth", 20f),
                ("_fanWidth", 180f), ("_infraredFilter", 1f) })
            {
                Set(demo, name, Child(panel, name).AddComponent<Slider>()).maxValue = max;
                Child(panel, name + "/Value").AddComponent<Text>();
            }
            foreach (string dropdown in new[] { "_dropdownResolution", "_dropdownResolution2", "dropdown", "textureDropdown", "_duckLevelDropdown" })
            {
                Set(demo, dropdown, Child(panel, dropdown).AddComponent<Dropdown>());
            }
            foreach (string toggle in new[] { "curToggle", "autoToggle", "semiAutoToggle", "manualToggle" })
            {
                Set(demo, toggle, Child(panel, toggle).AddComponent<Toggle>());
            }
            Set(demo, "_cameraSizeText", Child(panel, "_cameraSizeText").AddComponent<Text>());
            Set(demo, "_quadUnityVectorListText", Child(panel, "_quadUnityVectorListText").AddComponent<Text>());
            Set(demo, "_btnAdjusting", Child(panel, "_btnAdjusting").AddComponent<Button>()).onClick.AddListener(demo.OpenUVCPanel);
            Child(panel, "_btnAdjusting/Text").AddComponent<Text>();
            GameObject parameters = demo.spawnPoint = Set(demo, "_cameraParameterPanel", Child(panel, "_cameraParameterPanel", false));
            Button(parameters.transform, "Close", demo.CloseUVCPanel);
            Button(parameters.transform, "Reset", demo.onResetUVCData);
            demo.sliderPrefab = Child(parameters, "sliderPrefab", false);
            demo.sliderPrefab.AddComponent<Slider>();
            Child(demo.sliderPrefab, "title").AddComponent<Text>();
            Child(demo.sliderPrefab, "text").AddComponent<Text>();
        }

        // The infrared guide page (ViewManager2's Home/InfraredView): its first and second step, each a vertical list,
        // the button that goes on to the second, the one that opens the screen positioning, and the way back.
        static void InfraredView(GameObject go)
        {
            go.AddComponent<RectTransform>();
            InfraredGuidanceView view = go.AddComponent<InfraredGuidanceView>();
            Set(view, "layout1", Child(go, "layout1")).AddComponent<VerticalLayoutGroup>();
            Set(view, "layout2", Child(go, "layout2", false)).AddComponent<VerticalLayoutGroup>();
            Button(go.transform, "layout1/BtnNext", view.OnClick_EnterLayout2);
            Button(go.transform, "layout2/BtnScreenPositioning", view.OnClick_EnterScreenPositioningView);
            Button(go.transform, "BtnBack", view.OnClick_Back);
        }

        // Manual screen positioning (ViewManager2's Home/InfraredScreenPositioningView), a canvas that fills the
        // screen: the camera picture as background, filled by the outlines and the four corner handles (0
        // left-bottom, 1 right-bottom, 2 right-top, 3 left-top, each moving itself); the corner marker puts its marks on
        // the background (the mark a hidden template), with its instruction, undo and complete buttons, a hint
        // picture for each corner, and the outline through the marks.
        static void InfraredScreenPositioningView(GameObject go)
        {
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasScaler>();
            go.AddComponent<GraphicRaycaster>();
            InfraredScreenPositioningView view = go.GetComponent<InfraredScreenPositioningView>();
            view.Bg = Child(go, "Bg").AddComponent<RawImage>();
            RectTransformUtils.MakeRectTransformFullScreen(view.Bg.rectTransform);
            Set(view, "screenLine", Outline(view.Bg, "screenLine"));
            Set(view, "maskLine", Outline(view.Bg, "maskLine"));
            List<RectTransform> corners = Set(view, "cornerPoints", new List<RectTransform>());
            for (int i = 0; i < 4; i++)
            {
                DraggablePolygonPoint handle = Child(view.Bg.gameObject, "Corner" + i).AddComponent<DraggablePolygonPoint>();
                Set(handle, "index", i);
                corners.Add(Set(handle, "parent", (RectTransform)handle.transform));
            }
            PointMarker marker = Child(go, "PointMarker").AddComponent<PointMarker>();
            marker.markerParent = view.Bg.transform;
            marker.markerPrefab = Child(marker.gameObject, "markerPrefab", false);
            GameObject instruction = Child(marker.gameObject, "instructionText");
            instruction.AddComponent<Text>();
            Set(Set(marker, "instructionText", instruction.AddComponent<TextAutoLanguage2>()), "textKey", "TipMiddle");
            marker.undoButton = Child(marker.gameObject, "undoButton").AddComponent<Button>();
            marker.completeButton = Child(marker.gameObject, "completeButton").AddComponent<Button>();
            marker.hintImages = Enumerable.Range(0, 4).Select(i => Child(marker.gameObject, "Hints/Hint" + i).AddComponent<Image>()).ToArray();
            Set(marker, "line", Outline(view.Bg, "line"));
        }

        // A line through points given in -1..1 of the picture, over all of it.
        static CALRAREX.LineGenerator Outline(RawImage picture, string name)
        {
            CALRAREX.LineGenerator line = Child(picture.gameObject, name).AddComponent<CALRAREX.LineGenerator>();
            RectTransformUtils.MakeRectTransformFullScreen(line.rectTransform);
            return line;
        }
    }
}
