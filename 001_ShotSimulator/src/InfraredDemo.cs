/*
 * Runs a debug panel for an infrared aiming camera. Create loads the prefab once, puts it under a
 * view-manager layer and calls InitInfraredCamera. That method obtains the shared static
 * InfraredCameraHelper and subscribes to its position, readiness and screen-locate events. When
 * the camera reports ready, delayInitOhterInfo wires the sliders, buttons and dropdowns; each
 * writes a keyed ParamFloatValue or ParamVector2Value setting and pushes the value into the
 * helper. While the panel is visible, Update shows either the raw camera texture or a recognition
 * texture, and the panel captures per-player calibration offsets from the helper's spot buffer.
 * The panel also exports textures as PNG files, appends error logs to a file, and can wipe
 * PlayerPrefs and restart the app.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InfraredManager;
using UnityEngine.UI;
using System;
using System.IO;
using VELVARO;
using zaldarel.Geometry2D.Float;
using o0InfraredLocate.CALRAREX;
using System.Linq;
using UnityEngine.SceneManagement;
using BelraLio;

/// <summary>
/// Singleton view kept in _ins. Almost every member that calls infraredCameraHelper assumes
/// InitInfraredCamera has already assigned it, which Create does right after instantiation.
/// </summary>
public class InfraredDemo : VelnoVel.ViewBase
{
    /// <summary>
    /// Create checks this through Unity's Object-to-bool conversion, so a destroyed instance counts
    /// as absent and a new one gets created.
    /// </summary>
    public static InfraredDemo _ins;
    [SerializeField]
    private RectTransform canvasRectTransform;
    public Button mBtnSee;

    /// <summary>
    /// Starts true; Start sets it false on every platform except the Windows editor, so it stays
    /// true only there.
    /// </summary>
    public static bool DebugInEditor = true;

    public static void Create()
    {
        if (_ins)
        {
            return;
        }
        // Loaded from Resources by the name "InfraredDemo". DontDestroyOnLoad keeps the panel and
        // its helper subscriptions alive across scene loads.
        var prefab = Resources.Load<GameObject>("InfraredDemo");
        var go = GameObject.Instantiate<GameObject>(prefab);
        DontDestroyOnLoad(go);
        _ins = go.GetComponent<InfraredDemo>();

        // The panel is parented under the child named "1" of the view manager. The prefab's own
        // CanvasScaler is then removed because the panel now lives inside another UI hierarchy.
        go.transform.SetParent(VelnoVel.ViewManager<ViewMgr>.Instance.transform.Find("1").transform);

        var comp = go.GetComponent<CanvasScaler>();
        if (comp != null)
        {
            Destroy(comp);
        }

        // Zero offsets on 0..1 anchors stretch the RectTransform over its new parent. The scale is
        // reset because SetParent keeps the world transform by default, which can leave a non-unit
        // local scale.
        var rt = go.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
        rt.localScale = Vector3.one;

        // Runs after _ins is assigned, so the event handlers registered inside can reach this
        // instance.
        _ins.InitInfraredCamera();
    }
    /// <summary>
    /// Each ParamFloatValue pairs a key string with a default. The code reads it with Get and
    /// writes it with Set, and resetUVCData also uses GetDefault and Reset. The defaults here match
    /// the values OnClick_Reset restores.
    /// </summary>
    public ParamFloatValue shakeFilterValue = new ParamFloatValue("ic_shakeFilterValue2", 6f);
    public ParamFloatValue crosshairValue = new ParamFloatValue("ic_crosshairValue", 1);

    public ParamFloatValue infraredFileterValue = new ParamFloatValue("ic_infraredFileterValue", 0.8f);
    public ParamVector2Value cameraLocationValue = new ParamVector2Value("ic_cameraLocation", Vector2.zero);

    public ParamVector2Value screenUVValue = new ParamVector2Value("ic_screenUV", Vector2.zero);

    /// <summary>
    /// Holds a 1-based level while _duckLevelDropdown shows a zero-based index; SetDuckLevelTest
    /// and delayInitOhterInfo convert between the two.
    /// </summary>
    public ParamFloatValue duckHunterLevel = new ParamFloatValue("test_duckHunterLevelValue", 1);


    private void Start()
    {
        // The log reporter is optional. HandleLog is subscribed only when a reporter GameObject
        // comes back and log capture is configured, and the two test messages right after it go
        // through HandleLog into crash_log.txt at startup.
        var obj = UserPlayer.InitReturnLogReporter();
        if (obj is GameObject go2)
        {
            reporter = go2.GetComponent<Reporter>();
            if (CommonConfig.bCaptureLog)
            {
                Application.logMessageReceived += HandleLog;
                Debug.LogError("测试错误：这是一条模拟错误消息。"); // 这将被捕获
                Debug.LogException(new System.Exception("测试异常：这是一个模拟异常。")); // 这也将被捕获
            }
        }

        if (Application.platform != RuntimePlatform.WindowsEditor){
            DebugInEditor = false;
        }

        // The panel starts hidden, which also sets the button label through updateBtnSee.
        SetVisiable(false);
        InitDebugScreenPoint();
        // The button is hidden in standalone or platform-B mode, or when configured to hide.
        // Otherwise it stays visible but disabled, with a waiting label, until the helper's
        // OnUVCIsReady handler enables it.
        if (CommonConfig.StandaloneModeOrPlatformB)
        {
            mBtnSee.gameObject.SetActive(false);
        }
        else if (CommonConfig.bHideInfraredDemoBtnSee)
        {
            mBtnSee.gameObject.SetActive(false);
        }
        else
        {
            // 必须要红外连接成功才开始初始化。
            mBtnSee.interactable = false;
            mBtnSee.transform.Find("Text").GetComponent<Text>().text = TextAutoLanguage2.GetTextByKey("WaitingForInitialization");
        }

        Debug.Log("[InfraredDemo] Start Function!");
        // These bind listeners once. InitFullScreen also records cameraObj1's original layout,
        // which must happen before the first fullscreen click so that RestoreSize has something to
        // return to.
        initToggle();
        initExport();
        InitFullScreen();

        _calibrationFixedText.transform.parent.gameObject.SetActive(false);
        // 设置为false
    }

    Reporter reporter;
    public Text FPSText;
    /// <summary>
    /// Unsubscribes under the same two conditions Start used to subscribe, so the handler is
    /// removed only when it was added.
    /// </summary>
    private void OnDestroy()
    {
        if (CommonConfig.bCaptureLog && reporter != null)
        {
            Application.logMessageReceived -= HandleLog;

        }
    }

    /// <summary>
    /// UpdateInfraredCamera returns early unless the panel is visible and initialised; the FPS
    /// label updates only when a reporter exists.
    /// </summary>
    private void Update()
    {
        UpdateInfraredCamera();
        if (reporter != null)
        {
            FPSText.text = "FPS:" + reporter.fps.ToString();
        }
    }

    bool hasCalled;

    public void OnClick_See()
    {
        SetVisiable(!_visiable);
    }

    bool _visiable;
    /// <summary>
    /// _visiable is the flag UpdateInfraredCamera and updateBtnSee read. In standalone or
    /// platform-B mode the button follows the panel's visibility, so it shows only while the panel
    /// is open.
    /// </summary>
    private void SetVisiable(bool value)
    {
        _visiable = value;
        transform.Find("Background").gameObject.SetActive(value);
        transform.Find("InfraredCamera").gameObject.SetActive(value);
        if (CommonConfig.StandaloneModeOrPlatformB)
        {
            mBtnSee.gameObject.SetActive(value);
        }
        updateBtnSee();

        // Registered on the button's TextAutoLanguage2 so that, when localised text is applied,
        // the label is rewritten from _visiable instead of the static text key.
        Action<Text> txtAction = (Text t) =>
        {
            updateBtnSee();
        };
        // 文本更新触发
        mBtnSee.GetComponentInChildren<TextAutoLanguage2>().onApplyToNext += txtAction;
        // Showing the panel rebuilds the texture-name and resolution dropdown options in the
        // current language.
        if (value)
        {
            UpdateLanguage();
            updateDropdownResolution2();
        }
    }

    /// <summary>
    /// The label names the next action: "HideInterface" while the panel is shown, "DebugInfrared"
    /// while it is hidden.
    /// </summary>
    private void updateBtnSee()
    {
        mBtnSee.GetComponentInChildren<Text>().text = _visiable ? TextAutoLanguage2.GetTextByKey("HideInterface") : TextAutoLanguage2.GetTextByKey("DebugInfrared");
    }

    Text _spText;
    Vector2 _screenPoint;
    private void InitDebugScreenPoint()
    {
        // Looked up by the child name "SPText"; a missing child throws here during Start.
        _spText = transform.Find("SPText").GetComponent<Text>();
        _spText.gameObject.SetActive(false);
    }

    [SerializeField]
    private RawImage _cameraRender;
    public RawImage MyCameraRender2
    {
        get => _cameraRender2; set => _cameraRender2 = value;
    }
    [SerializeField]
    private RawImage _cameraRender2;
    [SerializeField]
    private List<RectTransform> _crosshairsInCamera;
    [SerializeField]
    private Slider _sliderShakeFilter;
    [SerializeField]
    private Button _btnReset;
    [SerializeField]
    private Button _btnScreenLocateManual;
    [SerializeField]
    private Button _btnScreenLocateManualAuto;
    [SerializeField]
    private Slider _sliderCapture;
    [SerializeField]
    private Slider _sliderDelay;
    [SerializeField]
    private Dropdown _dropdownResolution;
    [SerializeField]
    private Dropdown _dropdownResolution2;

    [SerializeField]
    private Slider _sliderLineWidth;
    [SerializeField]
    private Slider _fanWidth;

    [SerializeField]
    private Slider _infraredFilter;
    /// <summary>
    /// True as soon as the static helper exists, whether or not a camera is ready. The non-Windows
    /// branches of onSetSliderValue and onSliderEvent use it as their guard.
    /// </summary>
    public static bool running => infraredCameraHelper != null;

    [SerializeField]
    private GameObject _cameraParameterPanel;

    string[] sliderNameArray = {
        "自动曝光模式",           // 自动曝光模式
        "曝光时间(绝对)",        // 曝光时间（绝对）
        "亮度",                  // 亮度
        "对比度",                // 对比度
        "色调",                  // 色调
        "饱和度",                // 饱和度
        "锐度",                  // 锐度
        "伽玛",                  // 伽玛
        "背光补偿",              // 背光补偿
        "增益",                   // 增益
        
    };

    /// <summary>
    /// Control keys queried on the camera info. initSlider indexes its nameArray with the same
    /// index, so the order must match. CTRL_AE also comes before CTRL_AE_ABS so that bAutoAE is
    /// known when the exposure slider's interactable state is set.
    /// </summary>
    string[] sliderStrArray = {
        "CTRL_AE",
        "CTRL_AE_ABS",
        "PU_BRIGHTNESS",
        "PU_CONTRAST",
        "PU_HUE",
        "PU_SATURATION",
        "PU_SHARPNESS",
        "PU_GAMMA",
        "PU_BACKLIGHT",
        "PU_GAIN",
    };

    /// <summary>
    /// sliderNameArrayPCKey and sliderStrArrayPC below are parallel: entry i gives the localisation
    /// key and the object name of the same PC slider.
    /// </summary>
    string[] sliderNameArrayPC = {
            "亮度",                  // 亮度
            "对比度",                // 对比度
        };
    string[] sliderNameArrayPCKey = {
        "Brightness" , "Contrast",
    };

    string[] sliderStrArrayPC = {
        "PU_BRIGHTNESS",
        "PU_CONTRAST",
    };

    /// <summary>
    /// PC brightness and contrast are stored in the -1..1 range of the PC sliders, with 0 as
    /// default; initSliderPC pushes them to the helper at creation.
    /// </summary>
    ParamFloatValue pcBRIGHTNESS = new ParamFloatValue("ic_pc_PU_BRIGHTNESS", 0);
    ParamFloatValue pcCONTRAST = new ParamFloatValue("ic_pc_PU_CONTRAST", 0);
    public GameObject togglePrefab;
    public GameObject sliderPrefab;
    public GameObject spawnPoint;

    /// <summary>
    /// Filled by initSlider with one entry per supported control except CTRL_AE. Dictionary.Add
    /// would throw on a repeated key, and initSlider's early return keeps it to a single fill.
    /// </summary>
    public Dictionary<string, ParamFloatValue> ParamFloatValueCameraSlider = new Dictionary<string, ParamFloatValue>();
    /// <summary>
    /// Static, so it is shared by every instance; it stays null until the first InitInfraredCamera
    /// call creates it.
    /// </summary>
    public static InfraredCameraHelper infraredCameraHelper;

    private bool _inited = false;
    /// <summary>
    /// Both cameras are found lazily by GameObject name inside the OnPositionUpdate2 handler, and
    /// looked up again on each event while still null.
    /// </summary>
    private Camera leftCamera;
    private Camera rightCamera;

    //处理自动曝光的逻辑
    private bool bAutoAE;
    Toggle CTRLAEToggle;
    Slider CTRLAEABSSlider;

    /// <summary>
    /// Builds the camera-control UI under spawnPoint for the first camera info only: one toggle for
    /// CTRL_AE and one slider for each other control the camera reports. Controls the camera lacks
    /// are skipped.
    /// </summary>
    public void initSlider(UVCManager.CameraInfo cameraInfo)
    {
        if (currentCameraInfo != null)
        {
            return;
        }
        currentCameraInfo = cameraInfo;
        // Localisation keys aligned by index with sliderStrArray; nameArray[i] titles the control
        // sliderStrArray[i].
        string[] nameArray = {
        "AutoExposureMode",  // Auto exposure mode
        "ExposureTimeAbsolute",  // Exposure time (absolute)
        "Brightness",  // Brightness
        "Contrast",  // Contrast
        "Hue",  // Hue
        "Saturation",  // Saturation
        "Sharpness",  // Sharpness
        "Gamma",  // Gamma
        "BacklightCompensation",  // Backlight compensation
        "Gain"  // Gain
         };

        for (int i = 0; i < sliderStrArray.Length; i++)
        {
            var typeStr = sliderStrArray[i];
            if (!cameraInfo.ContainsKey(typeStr))
            {
                continue;
            }
            // The camera value 8 is read as auto on. The toggle writes 8 when switched on and 1
            // when switched off. Example: the camera reports 8, so the toggle starts on, bAutoAE
            // is true, and the exposure slider created later is non-interactable.
            if (typeStr == "CTRL_AE")
            {
                GameObject sliderObj = Instantiate(togglePrefab, spawnPoint.transform);
                sliderObj.SetActive(true);
                sliderObj.name = typeStr;
                sliderObj.transform.Find("Label").GetComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>().SetTextKey(nameArray[i]);
                var toggle = sliderObj.GetComponent<Toggle>();
                CTRLAEToggle = toggle;

                var result = cameraInfo.GetInfo(typeStr);
                Debug.Log("UVCCtrlInfo:" + result.ToString());

                var value = cameraInfo.GetValue(typeStr);
                bAutoAE = (value == 8) ? true : false;
                toggle.isOn = bAutoAE;
                // typeStr is declared inside the loop body, so each iteration's listener captures
                // its own key rather than the last one.
                toggle.onValueChanged.AddListener(delegate (bool bValue)
                {
                    if (typeStr == "CTRL_AE")
                    {
                        bAutoAE = bValue;
                        if (CTRLAEABSSlider)
                        {
                            CTRLAEABSSlider.interactable = !bAutoAE;
                        }
                        int newValue = bValue ? 8 : 1;
                        cameraInfo.SetValue(typeStr, newValue);
                    }
                });

                continue;
            }

            // 实例化Slider预制件
            GameObject sliderObj_ = Instantiate(sliderPrefab, spawnPoint.transform);
            sliderObj_.SetActive(true);
            sliderObj_.name = typeStr;
            Slider slider = sliderObj_.GetComponent<Slider>();
            var textObj = sliderObj_.transform.Find("text").GetComponent<Text>();
            sliderObj_.transform.Find("title").GetComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>().SetTextKey(nameArray[i]);

            // 设置滑块的值
            if (slider != null)
            {
                // The slider range comes from the camera's reported min and max. wholeNumbers
                // keeps values integral, matching the int values written to the camera.
                var result = cameraInfo.GetInfo(typeStr);
                slider.minValue = result.min;
                slider.maxValue = result.max;
                slider.wholeNumbers = true;

                var defValue = result.def;
                // The stored setting is keyed "ic_uvc_" plus the control key and defaults to the
                // camera's reported default. resetUVCData later reads that default back through
                // GetDefault.
                var myParamUVC = new ParamFloatValue("ic_uvc_" + typeStr, defValue);
                ParamFloatValueCameraSlider.Add(typeStr, myParamUVC);

                // For brightness and contrast the stored value is pushed to the camera at startup,
                // so a saved setting overrides whatever the camera held. Other controls only
                // display the camera's current value.
                if (typeStr == "PU_BRIGHTNESS" || typeStr == "PU_CONTRAST")
                {
                    // The stored float is truncated to int before it goes to the camera and the
                    // slider.
                    var value = (int)myParamUVC.Get();
                    cameraInfo.SetValue(typeStr, value);
                    Debug.Log("[InfraredDemo] UVC 设置" + typeStr + "默认值：" + value);
                    slider.value = value;
                    textObj.text = value.ToString() + "";

                }
                else
                {
                    var value = cameraInfo.GetValue(typeStr);
                    slider.value = value;
                    textObj.text = value.ToString() + "";
                }

                if (typeStr == "CTRL_AE_ABS")
                {
                    // Kept so the CTRL_AE toggle can flip its interactable state later; it starts
                    // locked when auto exposure is on.
                    CTRLAEABSSlider = slider;
                    slider.interactable = !bAutoAE;
                }

                // The handler floors the slider value, then updates the label, writes the camera
                // and stores the setting. Example: 12.0 becomes 12 in all three places.
                slider.onValueChanged.AddListener(delegate (float newValue)
                {
                    int _current = Mathf.FloorToInt(newValue);
                    textObj.text = _current.ToString() + "";
                    cameraInfo.SetValue(typeStr, _current);
                    myParamUVC.Set(_current);
                });

            }

        }

    }



    [SerializeField]
    UnityEngine.UI.Toggle curToggle;
    [SerializeField]
    UnityEngine.UI.Toggle autoToggle;
    [SerializeField]
    UnityEngine.UI.Toggle semiAutoToggle;
    [SerializeField]
    UnityEngine.UI.Toggle manualToggle;
    [SerializeField]
    private CALRAREX.LineGenerator CurUILineGenerator;
    [SerializeField]
    private CALRAREX.LineGenerator AutoUILineGenerator;
    [SerializeField]
    private CALRAREX.LineGenerator SemiAutoUILineGenerator;
    [SerializeField]
    private CALRAREX.LineGenerator ManualUILineGenerator;
    [SerializeField]
    private UnityEngine.UI.Dropdown dropdown;
    UVCManager.CameraInfo currentCameraInfo;
    [SerializeField]
    private UnityEngine.UI.RawImage _cameraRenderTest5;
    [SerializeField]
    private UnityEngine.UI.RawImage _cameraRenderTest6;

    /// <summary>
    /// Set true when SetLocatePointsToCameraRender shows markers; UpdateInfraredCamera hides them
    /// once the recognition texture is being displayed.
    /// </summary>
    bool showPoints;
    /// <summary>
    /// Each frame while visible and initialised, picks the texture to show. The raw UVC texture is
    /// used in fullscreen or when OutputTextures[4] is null; otherwise slot 4 is used. Line
    /// generators are enabled with the raw feed and disabled with the recognition image. In
    /// fullscreen this method leaves them to SyncAllToggle.
    /// </summary>
    private void UpdateInfraredCamera()
    {
        if (!_visiable)
        {
            return;
        }

        if (!_inited)
        {
            return;
        }

        if (infraredCameraHelper == null)
        {
            return;
        }
        if (ScreenLocate.Main.getUVCTexture)
        {
            if (isFullscreen || ScreenLocate.Main.OutputTextures[4] == null)
            {
                // Native texture pointers are compared, so the RawImage is reassigned only when
                // the underlying texture changes, not on every frame.
                if (_cameraRender.texture == null || ScreenLocate.Main.getUVCTexture.GetNativeTexturePtr() != _cameraRender.texture.GetNativeTexturePtr())
                {
                    _cameraRender.texture = ScreenLocate.Main.getUVCTexture;
                }
                if (!isFullscreen)
                {
                    SetAllToggle(true);
                }
            }
            else if ((ScreenLocate.Main.OutputTextures[4] != null))
            {
                if (_cameraRender.texture == null || (ScreenLocate.Main.OutputTextures[4] != null
                    && ScreenLocate.Main.OutputTextures[4].GetNativeTexturePtr() != _cameraRender.texture.GetNativeTexturePtr()))
                {
                    _cameraRender.texture = ScreenLocate.Main.OutputTextures[4];
                }
                if (!isFullscreen)
                {
                    if (showPoints)
                    {
                        // 当中间识别的图片不为空，并且是第四步骤才隐藏脱机。
                        Transform g = _cameraRender.transform.Find("Points");
                        // The located-point markers are hidden once, when the recognition image
                        // replaces the raw feed.
                        for (int i = 0; i < g.childCount; i++)
                        {
                            g.GetChild(i).gameObject.SetActive(false);
                            showPoints = false;
                        }
                    }

                    SetAllToggle(false);
                }
            }
        }

        // The calibration resolution, camera size and quad-point text are refreshed every frame,
        // even when no texture branch ran.
        if (ScreenLocate.Main)
        {
            var main = ScreenLocate.Main;

            if (main.mUVCCameraInfo != null)
            {
                SetCalibrationFixedText(main.mUVCCameraInfo.CurrentCalibrationResolution);
                SetCameraSizeText(main.mUVCCameraInfo.Size);
            }
            SetQuadUnityVectorListText(main.PrintVector2List(ScreenLocate.quadUnityVectorList));

        }
    }

    /// <summary>
    /// Converts a pixel location in the camera's frame size into a position centred on the anchor
    /// inside _cameraRender's rect. index selects the crosshair, so it must be within
    /// _crosshairsInCamera.
    /// </summary>
    private void ShowUICrosshairs(Vector2 newPoint2, int index)
    {
        Vector2 localPos = o0InfraredLocate.CALRAREX.Extension.pixelToLocalPosition_AnchorCenter
            (newPoint2, infraredCameraHelper.GetUVCCameraInfo().Size, _cameraRender.rectTransform.rect);
        var i = index;
        _crosshairsInCamera[i].gameObject.SetActive(true);
        _crosshairsInCamera[i].anchoredPosition = localPos;
    }
    /// <summary>
    /// Markers under the "Points" child are shown only when the point count equals the marker
    /// count; otherwise all of them are hidden. w and h give the source size, and callers pass 1,1
    /// for the normalised quadUnityVectorList. The quad lines are redrawn in both cases.
    /// </summary>
    public void SetLocatePointsToCameraRender(List<Vector2> points, float w, float h)
    {
        var root = _cameraRender.transform.Find("Points");
        if (root.childCount == points.Count)
        {
            Vector2 size = new Vector2(w, h);
            for (int i = 0; i < root.childCount; i++)
            {
                var child = root.GetChild(i);
                var point = points[i];
                child.localPosition = o0InfraredLocate.CALRAREX.Extension.pixelToLocalPosition_AnchorCenter(point, size, _cameraRender.rectTransform.rect);
                child.gameObject.SetActive(true);
                showPoints = true;
            }
        }
        else
        {
            for (int i = 0; i < root.childCount; i++)
            {
                root.GetChild(i).gameObject.SetActive(false);
                showPoints = false;
            }
        }
        DrawTestLine();

    }
    /// <summary>
    /// Stops with a warning when the camera frame size is zero, because ConvertQuadToPoints divides
    /// by it.
    /// </summary>
    private void DrawTestLine()
    {
        Vector2 textureSize = ScreenLocate.Main.getUVCCameraInfoSize;
        if (textureSize == Vector2.zero)
        {
            Debug.LogWarning("Texture size is zero, cannot proceed with line drawing.");
            return;
        }


        // Index order is auto, semi-auto, manual. It must match lineGenerateArray and the dropdown
        // options, because the same index selects all three.
        QuadrilateralInCamera[] screenQuads = new QuadrilateralInCamera[]
        {
            ScreenLocate.Main.ScreenIdentification?.QuadAuto,
            ScreenLocate.Main.ScreenIdentification?.QuadSemiAuto,
            ScreenLocate.Main.ScreenIdentification?.QuadManual // 自动、半自动、手动三个四边形结构
        };
        
        // 检查并分配线条到对应线生成器
        CALRAREX.LineGenerator[] lineGenerateArray = new CALRAREX.LineGenerator[]
        {
            AutoUILineGenerator, SemiAutoUILineGenerator, ManualUILineGenerator
        };
        for (int i = 0; i < screenQuads.Length; i++)
        {
            if (screenQuads[i] == null)
            {
                Debug.LogWarning($"Screen quadrilateral {i} is null, skipping this line.");
                continue;
            }
            if (lineGenerateArray[i] == null)
            {
                Debug.LogWarning($"Line generator {i} is null, skipping this line.");
                continue;
            }
            // A null quad or null generator only skips its own slot; the remaining slots are still
            // drawn.
            lineGenerateArray[i].Points = ConvertQuadToPoints(screenQuads[i], textureSize);
        }

        List<string> options = new List<string>()
        {
            TextAutoLanguage2.GetTextByKey("AutoRecognition"),
            TextAutoLanguage2.GetTextByKey("SemiAutoRecognition"),
            TextAutoLanguage2.GetTextByKey("ManualRecognition")
        }; // 下拉选项

        // Options are rebuilt on every call. The listener captures this call's screenQuads array,
        // so a selection draws the quads as they stood when this ran.
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
        dropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index, screenQuads);
        });
        // When an auto or semi-auto quad exists and OutputTextures[5] is set, that texture is
        // shown on the second test image.
        if (screenQuads[0] != null | screenQuads[1] != null)
        {
            Texture2D tex5 = ScreenLocate.Main.OutputTextures[5];

            if (tex5 != null)
            {
                _cameraRenderTest6.texture = tex5;
            }
        }
        // With exactly four normalised points, each maps from 0..1 to -1..1 as 2*(p-0.5). Example:
        // (0.25,0.75) becomes (-0.5,0.5). Points are taken in order 0,1,3,2, the same order
        // ConvertQuadToPoints uses.
        if (ScreenLocate.quadUnityVectorList.Count == 4)
        {
            // 第四步骤从这里显示四边形。
            var offsetVector2 = new Vector2(-0.5f, -0.5f);

            CurUILineGenerator.Points = new Vector2[]
                {
            2*(ScreenLocate.quadUnityVectorList[0]+offsetVector2),
            2*(ScreenLocate.quadUnityVectorList[1]+offsetVector2),
            2*(ScreenLocate.quadUnityVectorList[3]+offsetVector2),
            2*(ScreenLocate.quadUnityVectorList[2]+offsetVector2)
                };
        }
    }

    /// <summary>
    /// Out-of-range indexes and null quads only log a warning. A valid pick redraws the current
    /// line generator from that quad at the camera's present frame size.
    /// </summary>
    private void OnDropdownValueChanged(int index, QuadrilateralInCamera[] screenQuads)
    {
        if (index >= 0 && index < screenQuads.Length)
        {
            if (screenQuads[index] != null)
            {
                QuadrilateralInCamera selectedValue = screenQuads[index];
                Debug.Log($"Selected Quad {index + 1}: {selectedValue}");
                CurUILineGenerator.Points = ConvertQuadToPoints(selectedValue, ScreenLocate.Main.getUVCCameraInfoSize);
            }
            else
            {
                Debug.LogWarning($"Selected Quad {index + 1} is null.");
            }
        }
        else
        {
            Debug.LogWarning("所选索引超出范围！");
        }
    }


    /// <summary>
    /// Pixel corners are divided by texSize into 0..1, then mapped to -1..1. Example: with texSize
    /// 320x240, corner (80,180) becomes (0.25,0.75), then (-0.5,0.5). A null quad or fewer than
    /// four corners gives an empty array.
    /// </summary>
    public Vector2[] ConvertQuadToPoints(QuadrilateralInCamera quad, Vector2 texSize)
    {
        if (quad == null || quad.Quad == null || quad.Quad.Count < 4)
        {
            Debug.LogWarning("Invalid quadrilateral data provided.");
            return new Vector2[0];
        }

        var offsetVector2 = new Vector2(-0.5f, -0.5f);
        return new Vector2[]
        {
        2*(new Vector2(quad.Quad[0].x / texSize.x, quad.Quad[0].y/texSize.y) + offsetVector2),
        2*(new Vector2(quad.Quad[1].x / texSize.x, quad.Quad[1].y/texSize.y) + offsetVector2),
        2*(new Vector2(quad.Quad[3].x / texSize.x, quad.Quad[3].y/texSize.y) + offsetVector2),
        2*(new Vector2(quad.Quad[2].x / texSize.x, quad.Quad[2].y/texSize.y) + offsetVector2)
        };
    }

    /// <summary>
    /// Computes 2*(item/texSize - 0.5 + pivot) for each point, so pivot shifts the result before
    /// doubling. Example: (160,120) in 320x240 gives (0,0) with pivot zero and (1,1) with pivot
    /// (0.5,0.5). A null or empty input gives an empty array.
    /// </summary>
    public Vector2[] ConvertPointsToCoordinates(Vector2[] points, Vector2 texSize, Vector2 pivot)
    {
        if (points == null || points.Length < 1)
        {
            Debug.LogWarning("Invalid point data provided.");
            return new Vector2[0];
        }

        var offsetVector2 = new Vector2(-0.5f, -0.5f);
        List<Vector2> vector2s = new List<Vector2>();
        foreach (var item in points)
        {
            Vector2 point = 2 * ((item / texSize) + offsetVector2 + pivot);
            vector2s.Add(point);
        }
        return vector2s.ToArray();

    }

    /// <summary>
    /// Each toggle drives its matching line generator; toggles left unassigned are skipped.
    /// </summary>
    private void initToggle()
    {
        if (curToggle != null)
        {
            curToggle.onValueChanged.AddListener((isOn) =>
            {
                ToggleLineGenerator(CurUILineGenerator, isOn);
            });
        }

        if (autoToggle != null)
        {
            autoToggle.onValueChanged.AddListener((isOn) =>
            {
                ToggleLineGenerator(AutoUILineGenerator, isOn);
            });
        }

        if (semiAutoToggle != null)
        {
            semiAutoToggle.onValueChanged.AddListener((isOn) =>
            {
                ToggleLineGenerator(SemiAutoUILineGenerator, isOn);
            });
        }

        if (manualToggle != null)
        {
            manualToggle.onValueChanged.AddListener((isOn) =>
            {
                ToggleLineGenerator(ManualUILineGenerator, isOn);
            });
        }
    }

    /// <summary>
    /// Changes and logs only when the enabled state actually differs, so calling it every frame
    /// from UpdateInfraredCamera does not spam the log.
    /// </summary>
    private void ToggleLineGenerator(CALRAREX.LineGenerator lineGenerator, bool isOn)
    {
        if (lineGenerator != null && lineGenerator.enabled != isOn)
        {
            lineGenerator.enabled = isOn;
            Debug.Log($"{lineGenerator.name} is now {(isOn ? "enabled" : "disabled")}");
        }
    }

    /// <summary>
    /// SetAllToggle forces every generator to one state. SyncAllToggle restores each from its
    /// toggle and expects all four toggles to be assigned.
    /// </summary>
    private void SetAllToggle(bool value)
    {
        ToggleLineGenerator(CurUILineGenerator, value);
        ToggleLineGenerator(AutoUILineGenerator, value);
        ToggleLineGenerator(SemiAutoUILineGenerator, value);
        ToggleLineGenerator(ManualUILineGenerator, value);
    }

    private void SyncAllToggle()
    {
        ToggleLineGenerator(CurUILineGenerator, curToggle.isOn);
        ToggleLineGenerator(AutoUILineGenerator, autoToggle.isOn);
        ToggleLineGenerator(SemiAutoUILineGenerator, semiAutoToggle.isOn);
        ToggleLineGenerator(ManualUILineGenerator, manualToggle.isOn);
    }

    public Dropdown textureDropdown; // 绑定到UI下拉菜单
    public Button exportSelectedButton; // 绑定到导出选定纹理按钮
    public Button exportAllButton; // 绑定到导出所有纹理按钮

    /// <summary>
    /// Entry i labels OutputTextures[i]. Its length, six after UpdateLanguage, is how many slots
    /// SaveAllTexturesToLocal tries.
    /// </summary>
    private string[] textureNames; // 存储纹理的UI名称

    public void UpdateLanguage()
    {
        // The order here must follow the OutputTextures slots, since the dropdown index is used
        // directly as the texture index.
        string[] nameArray = {
            TextAutoLanguage2.GetTextByKey("ScreenAOriginal"),
            TextAutoLanguage2.GetTextByKey("SemiAutoSegmentB"),
            TextAutoLanguage2.GetTextByKey("BlackWhiteContrastC"),
            TextAutoLanguage2.GetTextByKey("RecognitionResultD"),
            TextAutoLanguage2.GetTextByKey("ColorContrastOverlayE"),
            TextAutoLanguage2.GetTextByKey("SemiAutoAlternativeF")
        };
        // 更新显示名称
        textureNames = nameArray;

        textureDropdown.ClearOptions();
        textureDropdown.AddOptions(new List<string>(textureNames));                // 选择纹理

    }

    void initExport()
    {
        UpdateLanguage();

        // Reads the dropdown value at click time, so the export follows the current selection.
        exportSelectedButton.onClick.AddListener(() => SaveTextureToLocal(textureDropdown.value));
        exportAllButton.onClick.AddListener(() => SaveAllTexturesToLocal());
    }

    /// <summary>
    /// 导出OutputTextures数组里的所有纹理到本地文件。
    /// </summary>
    public void SaveAllTexturesToLocal()
    {
        // Tries every named slot. Slots that are missing or null are logged by SaveTextureToLocal
        // and skipped, and the loop continues.
        for (int i = 0; i < textureNames.Length; i++)
        {
            SaveTextureToLocal(i);
        }
    }

    /// <summary>
    /// 导出OutputTextures数组里指定纹理到本地文件。
    /// </summary>
    /// <param name="index"></param>
    public void SaveTextureToLocal(int index)
    {
        // 1. 根据索引获取纹理
        Texture2D[] outputTextures = ScreenLocate.Main.OutputTextures;
        // Rejects a null array, an index past the end, or a null texture, so nothing is written
        // for those.
        if (outputTextures == null || index >= outputTextures.Length || outputTextures[index] == null)
        {
            Debug.LogError("Invalid texture index or texture is null.index:" + index);
            return;
        }

        // 2. 获取当前日期时间字符串
        string dateTimeStr = DateTime.Now.ToString("yyyyMMdd_HHmmss");

        // 3. 创建文件名（时间+纹理名称）
        string textureName = string.Format("{0}_Texture_{1}", dateTimeStr, index);
        string texName = (index < textureNames.Length) ? textureNames[index] : string.Format("Texture_{0}", index);
        // Names look like <yyyyMMdd_HHmmss>_Texture_3_<localised name>.png. Two exports of the
        // same slot within one second share a name, and WriteAllBytes overwrites the earlier file.
        string fileName = $"{textureName}_{texName}.png";

        // 4. 获取文件保存路径（Application.persistentDataPath）
        string filePath = Path.Combine(Application.persistentDataPath, fileName);

        // 5. 获取纹理数据并保存为 PNG 文件
        byte[] imageData = outputTextures[index].EncodeToPNG();
        File.WriteAllBytes(filePath, imageData);

        Debug.Log("Texture saved as: " + filePath);
    }




    /// <summary>
    /// Records cameraObj1's size, position, anchors and sibling index for RestoreSize. Clicking
    /// cameraObj1 enters fullscreen, which requires a Button on it. The restore button's parent
    /// stays hidden until fullscreen.
    /// </summary>
    private void InitFullScreen()
    {
        if (cameraObj1 != null)
        {
            // 保存原始属性
            originalSize = cameraObj1.sizeDelta;
            originalAnchoredPosition = cameraObj1.anchoredPosition;
            originalAnchorMin = cameraObj1.anchorMin;
            originalAnchorMax = cameraObj1.anchorMax;
            originalSiblingIndex = cameraObj1.GetSiblingIndex(); // 保存原始的Sibling Index

            // 绑定cameraObj1的点击事件来切换铺满屏幕
            cameraObj1.GetComponent<Button>().onClick.AddListener(ToggleFullscreen);
            toggleButton.transform.parent.gameObject.SetActive(false);
        }

        // 绑定toggleButton的点击事件来恢复大小
        if (toggleButton != null)
        {
            toggleButton.onClick.AddListener(RestoreSize);
        }
    }

    // 切换全屏模式
    private void ToggleFullscreen()
    {
        // Only enters fullscreen; a second click while fullscreen does nothing, and RestoreSize is
        // the way back. Moving to the last sibling makes Unity UI draw it above its siblings.
        if (cameraObj1 == null ) return;

        if (!isFullscreen)
        {
            // 设置铺满屏幕
            cameraObj1.anchorMin = Vector2.zero;
            cameraObj1.anchorMax = Vector2.one;
            cameraObj1.offsetMin = Vector2.zero;
            cameraObj1.offsetMax = Vector2.zero;
            cameraObj1.anchoredPosition = Vector3.zero;

            // 设置到最上层
            cameraObj1.SetSiblingIndex(cameraObj1.parent.childCount - 1);

            // 强制重绘坐标
            SetLocatePointsToCameraRender(ScreenLocate.quadUnityVectorList, 1, 1);
            toggleButton.transform.parent.gameObject.SetActive(true);
            // The flag is set before SyncAllToggle because UpdateInfraredCamera stops calling
            // SetAllToggle while fullscreen, leaving the user's toggles in charge.
            isFullscreen = true;
            SyncAllToggle();
        }
    }

    // 恢复原始状态
    private void RestoreSize()
    {
        // Ignored unless fullscreen. Anchors are restored before sizeDelta and anchoredPosition
        // because those two values are interpreted relative to the anchors.
        if (cameraObj1 == null || !isFullscreen ) return;

        cameraObj1.anchorMin = originalAnchorMin;
        cameraObj1.anchorMax = originalAnchorMax;
        
        cameraObj1.sizeDelta = originalSize;
        cameraObj1.anchoredPosition = originalAnchoredPosition;

            cameraObj1.SetSiblingIndex(originalSiblingIndex);

        // 重绘坐标系
        SetLocatePointsToCameraRender(ScreenLocate.quadUnityVectorList, 1, 1);
        toggleButton.transform.parent.gameObject.SetActive(false);
        isFullscreen = false;
    }




    /// <summary>
    /// 固定屏幕的四个点。
    /// </summary>
    public void SetLocatePointsToCameraRenderTest(List<Vector2> points, float w, float h)
    {
        // Same matching rule as SetLocatePointsToCameraRender but for the "PointsTest" markers. It
        // neither touches showPoints nor redraws the lines.
        var root = _cameraRender.transform.Find("PointsTest");
        if (root.childCount == points.Count)
        {
            Vector2 size = new Vector2(w, h);
            for (int i = 0; i < root.childCount; i++)
            {
                var child = root.GetChild(i);
                var point = points[i];
                child.localPosition = o0InfraredLocate.CALRAREX.Extension.pixelToLocalPosition_AnchorCenter(point, size, _cameraRender.rectTransform.rect);
                child.gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < root.childCount; i++)
            {
                root.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Serves both as the slider's listener and as a direct setter. SetValueWithoutNotify keeps the
    /// slider in step without re-entering this handler. The label uses one decimal, and the helper
    /// gets the stored value.
    /// </summary>
    private void SetShakeFilterValue(float v)
    {
        shakeFilterValue.Set(v);
        _sliderShakeFilter.SetValueWithoutNotify(shakeFilterValue.Get());
        _sliderShakeFilter.transform.Find("Value").GetComponent<Text>().text = shakeFilterValue.Get().ToString("f1");
        infraredCameraHelper.SetShakeFilterValue(shakeFilterValue.Get());
    }

    public void resolutionRestartApp(int index)
    {
    }

    /// <summary>
    /// Index 1 gives 160x120; 0 and every other index give 320x240.
    /// </summary>
    public Vector2 SetDefByIndex(int index = 0)
    {
        Vector2 resolution = new Vector2(320, 240);
        switch (index)
        {
            case 0:
                resolution = new Vector2(320, 240);
                break;
            case 1:
                resolution = new Vector2(160, 120);
                break;
        }
        return resolution;
    }

    private void OnResolutionChanged(int index)
    {
    }

    /// <summary>
    /// Option 0 stores level 1. The stored level is read back and clamped to at least 0 for the
    /// dropdown without firing its listener. Example: option 2 stores 3 and shows index 2.
    /// </summary>
    public void SetDuckLevelTest(int optionIndex)
    {
        int level = optionIndex + 1;
        duckHunterLevel.Set(level);
        int _backIdx = (int)duckHunterLevel.Get() - 1 < 0 ? 0 : (int)duckHunterLevel.Get() - 1;
        _duckLevelDropdown.SetValueWithoutNotify(_backIdx);
    }

    [SerializeField]
    private Dropdown _duckLevelDropdown;
    /// <summary>
    /// Restores the field defaults through each setter, so slider, label, stored setting and helper
    /// all change together. SetInfraredFilterValue changes nothing while the helper has no screen
    /// locate.
    /// </summary>
    private void OnClick_Reset()
    {
        SetShakeFilterValue(6);
        SetLineWidth(4);
        SetFanWidth(90);
        SetInfraredFilterValue(0.8f);
        SetCaptureValue(30);
        SetDelayValue(30);
        SetDuckLevelTest(0);

    }

    public void OnClickClearInfraredGuider()
    {
        BluetoothAim.ins.ClearAllInfraredGuider();
    }

    public void OnClickClearAll()
    {
        // All PlayerPrefs keys are deleted and saved before the delayed restart, so the relaunched
        // app starts without any stored settings.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        StartCoroutine(RestartOrKillApp());
    }

    private void OnClick_ScreenLocateManual()
    {
        // Blocks only when Bluetooth reports a successful connection to a main device that is
        // neither the infrared device nor the gun; then a tip is shown. Without any successful
        // connection it proceeds.
        bool bisConnect = true;
        // 已经链接蓝牙 ，但是蓝牙连接的是遥控手柄就提示
        if (BluetoothAim.ins && BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
        {
            if (BluetoothAim.ins.isMainConnectToInfraredDevice() || BluetoothAim.ins.isMainConnectToGun())
            {
                bisConnect = true;
            }
            else
            {
                bisConnect = false;
                PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("Connect_Tip_Infrared"));
            }
        }

        if (bisConnect)
        {
            // FindObjectOfType expects ShowView to have made the positioning view present by now;
            // that view is then told it was opened from here.
            ViewManager2.ShowView("Home/InfraredScreenPositioningView");

            FindObjectOfType<InfraredScreenPositioningView>().enterFromInfraredDemo = true;
        }
    }

    IEnumerator initScreenLocateManual()
    {
        // Waits one second before asking the helper to start manual screen locating.
        yield return new WaitForSeconds(1f);
        infraredCameraHelper.InitScreenLocateManual();
    }

    /// <summary>
    /// 重启APP
    /// </summary>
    IEnumerator RestartOrKillApp()
    {
        // The short wait lets the PlayerPrefs save and current frame finish first. In the editor
        // the coroutine ends with no restart.
        yield return new WaitForSeconds(0.3f);

        // 判断平台类型
        if (Application.isEditor)
        {
            yield break;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // Android平台重启逻辑
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // The package's launch intent is started as a new task before the current activity
                // finishes and the process kills itself, so the app comes back up fresh.
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", Application.identifier);

                // 设置重启参数
                launchIntent.Call<AndroidJavaObject>("setFlags", 0x10008000); // FLAG_ACTIVITY_NEW_TASK|FLAG_ACTIVITY_CLEAR_TASK

                // 执行重启序列
                currentActivity.Call("startActivity", launchIntent);
                currentActivity.Call("finish");

                // 强制进程终止
                AndroidJavaObject process = new AndroidJavaClass("android.os.Process");
                int pid = process.CallStatic<int>("myPid");
                process.CallStatic("killProcess", pid);
            }
        }
        else
        {
            // 在非Android平台上重启
            string appPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = appPath,
                UseShellExecute = false
            });
            Application.Quit();
        }
    }

    private void OnClick_ScreenLocateManualAuto()
    {
        // Same connection check as OnClick_ScreenLocateManual.
        bool bisConnect = true;
        // 已经链接蓝牙 ，但是蓝牙连接的是遥控手柄就提示
        if (BluetoothAim.ins && BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
        {
            if (BluetoothAim.ins.isMainConnectToInfraredDevice() || BluetoothAim.ins.isMainConnectToGun())
            {
                bisConnect = true;
            }
            else
            {
                bisConnect = false;
                PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("Connect_Tip_Infrared"));
            }
        }
        if (bisConnect)
        {
            // Center offsets and positioning data are cleared before the helper enters auto
            // locating, so the new locate does not start from previous offsets.
            ResetCenterOffset();
            ResetPositioningData();
            infraredCameraHelper.EnterScreenLocateManualAuto();
        }
    }

    /// <summary>
    /// 进入红外准心校准界面的时候校准中心点
    /// </summary>
    public void OnClick_SetAdjustPointsOffset()
    {
        // 这里是已经开始监听点位了。
        if (infraredCameraHelper.IsSinglePoint())
        {
            // Single-point mode captures only the first player's offset; otherwise both players
            // are captured in half-screen mode.
            SetAdjustPointsOffset(PlayerType.FirstPlayer);
        }
        else
        {
            SetAdjustPointsOffset(PlayerType.FirstPlayer);
            SetAdjustPointsOffset(PlayerType.SecondPlayer);
        }
    }
    /// <summary>
    /// 第四步
    /// </summary>
    public void OnClick_SetAdjustPointsOffset_full()
    {
        // 这里是已经开始监听点位了。
        if (infraredCameraHelper.IsSinglePoint())
        {
            // In single-point mode the half-screen path is used for the first player, because
            // SetAdjustPointsOffset_full returns immediately in that mode.
            SetAdjustPointsOffset(PlayerType.FirstPlayer);
        }
        else
        {
            SetAdjustPointsOffset_full(PlayerType.FirstPlayer);
            SetAdjustPointsOffset_full(PlayerType.SecondPlayer);
        }
    }

    public void InitCenterOffset()
    {
        // Applies the stored single-point offsets under the two keys "CameraLocation" and
        // "ScreenUV".
        infraredCameraHelper.SetCenterOffset(cameraLocationValue.Get(), "CameraLocation");
        infraredCameraHelper.SetCenterOffset(screenUVValue.Get(), "ScreenUV");
    }
    public void ResetCenterOffset()
    {
        infraredCameraHelper.ResetCenterOffset();
    }
    public void RevokeCenterOffset()
    {
        infraredCameraHelper.RevokeCenterOffset();
    }



    public void ResetPositioningData(bool bSyncLocal = false)
    {
        // bSyncLocal is passed through unchanged; OnClick_ScreenLocateManualAuto uses the default
        // false.
        infraredCameraHelper.ClearInfraredPositioningData(bSyncLocal);
    }

    private void SetCaptureValue(float v)
    {
        // The helper receives the value truncated to int. Example: 30.7 is stored and shown as
        // 30.7 but sent as 30.
        captureValue.Set(v);
        _sliderCapture.SetValueWithoutNotify(captureValue.Get());
        _sliderCapture.transform.Find("Value").GetComponent<Text>().text = captureValue.Get().ToString("f1");
        infraredCameraHelper.SetCapture((int)captureValue.Get());
    }

    private void SetDelayValue(float v)
    {
        delayValue.Set(v);
        _sliderDelay.SetValueWithoutNotify(delayValue.Get());
        _sliderDelay.transform.Find("Value").GetComponent<Text>().text = delayValue.Get().ToString("f1");
        infraredCameraHelper.SetDelay((int)delayValue.Get());
    }

    /// <summary>
    /// 红外适配
    /// </summary>
    /// <param name="_slider"></param>
    public void onSetSliderCustomValue(Slider _slider, float min = 0, float max = 10)
    {
        // These wrappers fix the control key, contrast for the first pair and brightness for the
        // second, with a default slider range of 0..10.
        onSetSliderValue(_slider, "PU_CONTRAST", min, max);
    }
    public void onSliderCustomEvent(float value, float min = 0, float max = 10)
    {
        onSliderEvent(value, "PU_CONTRAST", min, max);

    }

    public void onSetSliderCustomBrightnessValue(Slider _slider, float min = 0, float max = 10)
    {
        onSetSliderValue(_slider, "PU_BRIGHTNESS", min, max);
    }
    public void onSliderCustomBrightnessEvent(float value, float min = 0, float max = 10)
    {
        onSliderEvent(value, "PU_BRIGHTNESS", min, max);
    }



    /// <param name="_slider"></param>
    /// <param name="typeStr">PU_BRIGHTNESS 亮度 ;  PU_CONTRAST 对比度</param>
    public void onSetSliderValue(
           Slider _slider,
           string typeStr = "PU_CONTRAST",
           float min = 0, float max = 10)
    {
        // On Windows the helper's value in -1..1 is mapped into the slider's min..max. Example:
        // contrast 0.2 with range 0..10 gives 0+(1.2)*10/2 = 6.
        if (BluetoothWindows.IsWindows())
        {
            var result = (typeStr == "PU_CONTRAST") ?
            infraredCameraHelper.GetContrast() : infraredCameraHelper.GetBrightness();
            double originalMin = min;
            double originalMax = max;
            double targetMin = -1;
            double targetMax = 1;
            double value = MapValue(result, targetMin, targetMax, originalMin, originalMax);
            Debug.Log("PC获取相机的感光度 " + typeStr + " ：" + result + " = " + value);
            _slider.SetValueWithoutNotify((float)value);
        }
        else
        {
            // Elsewhere the camera's current value is mapped from the camera's own range. Example:
            // 50 in 0..100 gives 5 on a 0..10 slider. Before the helper exists, the slider is set
            // to 5.
            if (running)
            {
                var result = currentCameraInfo.GetInfo(typeStr);
                var value = currentCameraInfo.GetValue(typeStr);

                var originalMin = min;
                var originalMax = max;
                var targetMin = result.min;
                var targetMax = result.max;
                var convertedValue = MapValue(value, targetMin, targetMax, originalMin, originalMax);
                Debug.Log("获取相机的感光度" + typeStr + "： " + value + " = " + convertedValue);

                _slider.SetValueWithoutNotify((float)convertedValue);
            }
            else
            {
                _slider.SetValueWithoutNotify(5);
            }
        }


    }
    public void onSliderEvent(
       float value,
        string typeStr = "PU_CONTRAST",
           float min = 0, float max = 10
        )
    {
        // The reverse of onSetSliderValue. Example on Windows: slider 6 in 0..10 gives -1+6*2/10 =
        // 0.2. Assigning value to the panel slider named by the key fires that slider's own
        // onValueChanged when the value changes.
        if (BluetoothWindows.IsWindows())
        {
            // Transform.Find with a plain name searches only direct children, so the slider must
            // sit directly under _cameraParameterPanel.
            var _slider = _cameraParameterPanel.transform.Find(typeStr).GetComponent<Slider>();
            var _text = _cameraParameterPanel.transform.Find(typeStr).Find("text").GetComponent<Text>();

            var originalMin = min;
            var originalMax = max;
            var targetMin = -1;
            var targetMax = 1;
            var convertedValue = MapValue(value, originalMin, originalMax, targetMin, targetMax);
            float _current = (float)convertedValue;

            _text.text = _current + "";
            _slider.value = _current;
            if (typeStr == "PU_CONTRAST")
            {
                infraredCameraHelper.SetContrast(_current);
                pcCONTRAST.Set(_current);
            }
            else // (typeStr == "PU_BRIGHTNESS")
            {
                infraredCameraHelper.SetBrightness(_current);
                pcBRIGHTNESS.Set(_current);
            }
        }
        else
        {
            if (running)
            {
                var _slider = _cameraParameterPanel.transform.Find(typeStr).GetComponent<Slider>();
                var _text = _cameraParameterPanel.transform.Find(typeStr).Find("text").GetComponent<Text>();

                var result = currentCameraInfo.GetInfo(typeStr);
                var value_ = currentCameraInfo.GetValue(typeStr);

                var originalMin = min;
                var originalMax = max;
                var targetMin = result.min;
                var targetMax = result.max;
                // Truncated to int for the camera. Example: 3.7 on 0..10 into 0..255 gives 94.35,
                // so 94. The camera is written only when this differs from its current value.
                var convertedValue = MapValue(value, originalMin, originalMax, targetMin, targetMax);
                int _current = (int)convertedValue;
                Debug.Log("_current:" + value + " , result:" + convertedValue);

                _text.text = _current + "";
                _slider.value = _current;

                if (value_ != _current)
                {
                    currentCameraInfo.SetValue(typeStr, _current);
                }
            }
        }




    }

    // 关键值映射函数
    public static double MapValue(double value, double originalMin, double originalMax, double targetMin, double targetMax)
    {
        // A linear map of value from one range to another. Example: 5 from 0..10 to -1..1 gives 0.
        // Equal original bounds divide by zero, which for doubles yields infinity or NaN rather
        // than an exception.
        return targetMin + (value - originalMin) * (targetMax - targetMin) / (originalMax - originalMin);
    }


    /// <summary>
    /// Line and fan width only update the slider, label and stored setting; nothing is sent to the
    /// helper here.
    /// </summary>
    public void SetLineWidth(float v)
    {
        lineWidth.Set(v);
        _sliderLineWidth.SetValueWithoutNotify(lineWidth.Get());
        _sliderLineWidth.transform.Find("Value").GetComponent<Text>().text = lineWidth.Get().ToString("f1");
    }

    public void SetFanWidth(float v)
    {
        fanWidth.Set(v);
        _fanWidth.SetValueWithoutNotify(fanWidth.Get());
        _fanWidth.transform.Find("Value").GetComponent<Text>().text = fanWidth.Get().ToString("f1");
    }


    public ParamFloatValue lineWidth = new ParamFloatValue("ic_lineWidth", 4);
    public ParamFloatValue fanWidth = new ParamFloatValue("ic_fanWidth", 90);
    public ParamFloatValue captureValue = new ParamFloatValue("ic_captureValue", 30);
    public ParamFloatValue delayValue = new ParamFloatValue("ic_delayValue", 30);

    /// <summary>
    /// Per-player crosshair flags; the stored value 1 means shown and 0 hidden.
    /// </summary>
    public ParamFloatValue crosshairValue1P = new ParamFloatValue("ic_crosshairValue1P", 1);
    public ParamFloatValue crosshairValue2P = new ParamFloatValue("ic_crosshairValue2P", 1);

    /// <summary>
    /// In double-point mode each player has half-screen offsets here and full-screen offsets in the
    /// _full fields. Single-point mode uses the shared cameraLocationValue and screenUVValue
    /// instead.
    /// </summary>
    public ParamVector2Value cameraLocationValue1P = new ParamVector2Value("ic_cameraLocation1P", Vector2.zero);
    public ParamVector2Value screenUVValue1P = new ParamVector2Value("ic_screenUV1P", Vector2.zero);

    public ParamVector2Value cameraLocationValue2P = new ParamVector2Value("ic_cameraLocation2P", Vector2.zero);
    public ParamVector2Value screenUVValue2P = new ParamVector2Value("ic_screenUV2P", Vector2.zero);

    public ParamVector2Value cameraLocationValue1P_full = new ParamVector2Value("ic_cameraLocation1P_full", Vector2.zero);
    public ParamVector2Value screenUVValue1P_full = new ParamVector2Value("ic_screenUV1P_full", Vector2.zero);

    public ParamVector2Value cameraLocationValue2P_full = new ParamVector2Value("ic_cameraLocation2P_full", Vector2.zero);
    public ParamVector2Value screenUVValue2P_full = new ParamVector2Value("ic_screenUV2P_full", Vector2.zero);

    public bool bInitCrosshairShow()
    {
        // Both the user's crosshair setting and the stored value 1 are required; either one
        // failing hides the crosshair.
        if (!UserSettings.ins.openCrossHair || getCrosshairValue() != 1)
        {
            return false;
        }
        return true;
    }
    public int getCrosshairValue()
    {
        return (int)crosshairValue.Get();
    }

    public void setCrosshairValue(bool bshow)
    {
        crosshairValue.Set((bshow) ? 1 : 0);
    }


    // Button-StartPreview
    public void onStartPreview()
    {
        infraredCameraHelper.onStartPreview();
    }

    // Button-StopPreview
    public void onStopPreview()
    {
        infraredCameraHelper.onStopPreview();
    }

    // Button-FlipHorizontally
    public void onFlipHorizontally()
    {
        infraredCameraHelper.onFlipHorizontally();
    }

    // Button-FlipVertically
    public void onFlipVertically()
    {
        infraredCameraHelper.onFlipVertically();
    }

    // Button-DoubleFlip
    public void onDoubleFlip()
    {
        infraredCameraHelper.onDoubleFlip();
    }

    // Button-FlipDefault
    public void onFlipDefault()
    {
        infraredCameraHelper.onFlipDefault();
    }

    public void OpenUVCPanel()
    {
        _cameraParameterPanel.SetActive(true);
    }

    public void CloseUVCPanel()
    {
        _cameraParameterPanel.SetActive(false);
    }

    public void onResetUVCData()
    {
        // Resets the two PC sliders through resetPCData.
        resetPCData();
    }
    /// <summary>
    /// For every supported control except CTRL_AE, sets the slider, label and camera back to a
    /// default. The camera is written only when the value differs. Requires initSlider to have run
    /// and the sliders to be direct children of _cameraParameterPanel.
    /// </summary>
    private void resetUVCData()
    {
        if (currentCameraInfo == null)
        {
            return;
        }
        for (int i = 0; i < sliderStrArray.Length; i++)
        {
            var typeStr = sliderStrArray[i];
            if (!currentCameraInfo.ContainsKey(typeStr))
            {
                continue;
            }
            if (typeStr == "CTRL_AE")
            {
                Debug.Log("CTRL_AE 不需要重置");
                continue;
            }
            if (typeStr == "CTRL_AE_ABS")
            {

                // Exposure is reset to the camera default only while auto exposure is off; in auto
                // mode it is left alone.
                if (!bAutoAE)
                {
                    Transform tfm_ = _cameraParameterPanel.transform.Find(typeStr);
                    var slider_ = tfm_.GetComponent<Slider>();
                    var text_ = tfm_.Find("text").GetComponent<Text>();
                    var result = currentCameraInfo.GetInfo(typeStr);
                    var value_ = currentCameraInfo.GetValue(typeStr);

                    Debug.Log("CTRL_AE_ABS:" + value_ + " = " + result.def + " = " + ",bAutoAE:" + bAutoAE);
                    text_.text = result.def + "";
                    slider_.value = result.def;
                    if (result.def != value_)
                    {
                        currentCameraInfo.SetValue(typeStr, result.def);
                    }
                }

                continue;
            }
            Transform tfm = _cameraParameterPanel.transform.Find(typeStr);
            var slider = tfm.GetComponent<Slider>();
            var text = tfm.Find("text").GetComponent<Text>();
            var result_ = currentCameraInfo.GetInfo(typeStr);
            // Each key reaching this line was supported when initSlider filled the dictionary, so
            // its entry is present.
            ParamFloatValue myParamUVC = ParamFloatValueCameraSlider.GetValueOrDefault(typeStr);
            var defvalue = result_.def;
            // Brightness and contrast reset to the stored setting's default, which initSlider took
            // from the camera default. Reset then clears the stored value to match.
            if (typeStr == "PU_BRIGHTNESS")
            {
                defvalue = (int)myParamUVC.GetDefault();
            }
            else if (typeStr == "PU_CONTRAST")
            {
                defvalue = (int)myParamUVC.GetDefault();
            }
            text.text = defvalue + "";
            slider.value = defvalue;
            var value = currentCameraInfo.GetValue(typeStr);
            myParamUVC.Reset();

            if (defvalue != value)
            {
                currentCameraInfo.SetValue(typeStr, defvalue);
            }
        }
    }
    /// <summary>
    /// Builds the brightness and contrast sliders on a -1..1 range. The stored values are pushed to
    /// the helper right away, and each later move writes both the helper and the stored setting.
    /// </summary>
    public void initSliderPC()
    {
        for (int i = 0; i < sliderStrArrayPC.Length; i++)
        {

            var typeStr = sliderStrArrayPC[i];

            // 实例化Slider预制件
            GameObject sliderObj_ = Instantiate(sliderPrefab, spawnPoint.transform);
            sliderObj_.SetActive(true);
            sliderObj_.name = typeStr;
            Slider slider = sliderObj_.GetComponent<Slider>();
            var textObj = sliderObj_.transform.Find("text").GetComponent<Text>();
            sliderObj_.transform.Find("title").GetComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>().SetTextKey(sliderNameArrayPCKey[i]);

            // 设置滑块的值
            if (slider != null)
            {
                slider.minValue = -1;
                slider.maxValue = 1;
                if (typeStr == "PU_BRIGHTNESS")
                {
                    float defvalue_ = pcBRIGHTNESS.Get();
                    infraredCameraHelper.SetBrightness(defvalue_);
                    Debug.Log("[InfraredDemo] PC 设置 PU_BRIGHTNESS:" + typeStr + "默认值：" + defvalue_);
                    slider.value = defvalue_;

                    textObj.text = defvalue_ + "";
                    slider.onValueChanged.AddListener(delegate (float newValue)
                    {
                        float _current = newValue;
                        textObj.text = _current + "";
                        infraredCameraHelper.SetBrightness(_current);
                        pcBRIGHTNESS.Set(_current);
                    });
                }
                else if (typeStr == "PU_CONTRAST")
                {
                    float defvalue_ = pcCONTRAST.Get();
                    infraredCameraHelper.SetContrast(defvalue_);
                    Debug.Log("[InfraredDemo] PC 设置 PU_CONTRAST:" + typeStr + "默认值：" + defvalue_);
                    slider.value = defvalue_;

                    textObj.text = defvalue_ + "";
                    slider.onValueChanged.AddListener(delegate (float newValue)
                    {
                        float _current = newValue;
                        textObj.text = _current + "";
                        infraredCameraHelper.SetContrast(_current);
                        pcCONTRAST.Set(_current);
                    });
                }


            }

        }
    }

    /// <summary>
    /// Both sliders go back to 0 and the helper is set to 0. Assigning slider.value also fires the
    /// listener from initSliderPC when the value changes, which stores the 0.
    /// </summary>
    private void resetPCData()
    {
        for (int i = 0; i < sliderStrArrayPC.Length; i++)
        {
            var typeStr = sliderStrArrayPC[i];

            Transform tfm_ = _cameraParameterPanel.transform.Find(typeStr);
            var slider_ = tfm_.GetComponent<Slider>();
            var text_ = tfm_.Find("text").GetComponent<Text>();

            var defvalue_ = 0;
            if (typeStr == "PU_BRIGHTNESS")
            {
                defvalue_ = 0;
                infraredCameraHelper.SetBrightness(defvalue_);
            }
            else if (typeStr == "PU_CONTRAST")
            {
                defvalue_ = 0;
                infraredCameraHelper.SetContrast(defvalue_);
            }

            text_.text = defvalue_ + "";
            slider_.value = defvalue_;

        }
    }

    /// <summary>
    /// Runs once per instance. Handlers are registered only when this call creates the static
    /// helper, so they belong to that first instance.
    /// </summary>
    private void InitInfraredCamera()
    {
        if (_inited)
        {
            return;
        }
        _inited = true;

        if (infraredCameraHelper == null)
        {
            infraredCameraHelper = InfraredCameraHelper.GetInstance();
            infraredCameraHelper.CreateToPc();

            // Skipped while nine-axis aiming runs or when no main camera exists. The view turns
            // toward the point 200 units along the ray through the screen point. In
            // "GameChallenge" the rotation is turned 180 degrees about the up axis.
            infraredCameraHelper.OnPositionUpdate += (point, cameraLocation) =>
            {
                if (AimHandler.ins && AimHandler.ins.bRuning9Axis())
                {
                    return;
                }
                if (Camera.main == null)
                {
                    return;
                }
                Ray ray = Camera.main.ScreenPointToRay(point);
                Quaternion rotation = Quaternion.LookRotation(ray.GetPoint(200) - Camera.main.transform.position);
                if (SceneManager.GetActiveScene().name == "GameChallenge")
                {
                    rotation = Quaternion.AngleAxis(-180, Vector3.up) * rotation;
                }
                if (GameAssistUI.ins && GameAssistUI.ins.scaleAimOn)
                {
                    if (CameraToLook.ins != null)
                    {
                        // deltaTime is capped at 0.05 so a slow frame cannot overshoot. Example:
                        // sensitivity 1 with gameType 1 gives at most 0.05*1*12 = 0.6 of the way
                        // per update.
                        float deltaTime = Mathf.Min(Time.deltaTime, 0.05f);
                        float speed = GameMgr.gameType == 1 ? 12f : 7f;
                        CameraToLook.ins.localRotation = Quaternion.Slerp(CameraToLook.ins.localRotation, rotation, deltaTime * GameAssistUI.ins.currentSensitivity * speed);
                    }
                }
                else if (CameraToLook.ins != null)
                {
                    CameraToLook.ins.localRotation = rotation;
                }
                // The same screen point also moves the simulated mouse and feeds the target
                // generator's shooting event, if those exist; crosshair 0 tracks the camera pixel
                // location.
                if (SB_EventSystem.ins)
                {
                    SB_EventSystem.ins.MoveSimulateMouseByInfrared(point);
                }
                if (GeneratingTarget.gm != null)
                {
                    GeneratingTarget.gm.shootingEvent.OnPositionUpdate(point);
                }
                ShowUICrosshairs(cameraLocation, 0);
            };

            infraredCameraHelper.OnPositionUpdate2 += (points, cameraLocations) =>
            {
                if (leftCamera == null)
                {
                    leftCamera = GameObject.Find("BowCameraFixedFirst")?.GetComponent<Camera>();
                }
                if (rightCamera == null)
                {
                    rightCamera = GameObject.Find("BowCameraFixedSecond")?.GetComponent<Camera>();
                }
                // Point 0 steers CameraToLook through the left camera and point 1 steers
                // CameraToLookNew's second-player rotation through the right camera.
                // cameraLocations must be at least as long as points.
                for (int i = 0; i < points.Length; i++)
                {
                    Vector2 point = points[i];
                    if (i == 0 && leftCamera != null)
                    {
                        Ray ray = leftCamera.ScreenPointToRay(point);
                        Quaternion rotation = Quaternion.LookRotation(ray.GetPoint(200) - ray.origin);
                        if (CameraToLook.ins != null)
                        {
                            CameraToLook.ins.localRotation = rotation;
                        }
                    }
                    if (i == 1 && rightCamera != null)
                    {
                        Ray ray = rightCamera.ScreenPointToRay(point);
                        Quaternion rotation = Quaternion.LookRotation(ray.GetPoint(200) - ray.origin);
                        if (CameraToLookNew.ins != null)
                        {
                            CameraToLookNew.ins.localRotation2P = rotation;
                        }
                    }
                    ShowUICrosshairs(cameraLocations[i], i);
                }
            };

            // Enables the button and fills in the rest of the UI one frame later in
            // delayInitOhterInfo.
            infraredCameraHelper.OnUVCIsReady += (camera) =>
            {
                Debug.Log("初始化摄像机！");
                mBtnSee.interactable = true;
                updateBtnSee();
                StartCoroutine(delayInitOhterInfo(camera));
            };

            infraredCameraHelper.OnUVCPosUpdate += (list) =>
            {
                Debug.Log("OnUVCPosUpdate list.Count" + list.Count);
                SetLocatePointsToCameraRender(list, 1, 1);
                // Exactly four points means a located screen, so the positioning view syncs; any
                // other count resets it.
                if (list.Count == 4)
                {
                    FindObjectOfType<InfraredScreenPositioningView>()?.SyncScreenPosition();
                }
                else
                {
                    FindObjectOfType<InfraredScreenPositioningView>()?.onReset();
                }
            };

            // Standalone mode applies single-point offsets first. SetSinglePoint(true) then
            // reapplies offsets for both players.
            infraredCameraHelper.OnScreenLocateIsReady += () =>
            {
                Debug.Log("OnScreenLocateIsReady.");
                if (CommonConfig.StandaloneModeOrPlatformB)
                {
                    InitCenterOffset();
                }
                SetSinglePoint(true);
            };
        }
    }

    private void updateDropdownResolution2()
    {
        string[] options = {
            TextAutoLanguage2.GetTextByKey("HighResolution"),
            TextAutoLanguage2.GetTextByKey("LowResolution")
        };
        _dropdownResolution2.ClearOptions();
        _dropdownResolution2.AddOptions(new List<string>(options));
    }

    /// <summary>
    /// Waits until the end of the frame before building the UI. Every setting is applied from its
    /// stored value before its listener is added, and both resolution dropdowns are hidden.
    /// </summary>
    IEnumerator delayInitOhterInfo(UVCManager.CameraInfo camera)
    {
        yield return new WaitForEndOfFrame();
        initSliderPC();
        _btnAdjusting.transform.Find("Text").GetComponent<Text>().text = "调整PC参数";

        _dropdownResolution.gameObject.SetActive(false);
        _dropdownResolution2.gameObject.SetActive(false);

        SetShakeFilterValue(shakeFilterValue.Get());
        _sliderShakeFilter.onValueChanged.AddListener(SetShakeFilterValue);
        _btnReset.onClick.AddListener(OnClick_Reset);
        _btnScreenLocateManual.onClick.AddListener(OnClick_ScreenLocateManual);
        _btnScreenLocateManualAuto.onClick.AddListener(OnClick_ScreenLocateManualAuto);
        InitOffsetBtns();


        SetCaptureValue(captureValue.Get());
        _sliderCapture.onValueChanged.AddListener(SetCaptureValue);

        SetDelayValue(delayValue.Get());
        _sliderDelay.onValueChanged.AddListener(SetDelayValue);


        SetLineWidth(lineWidth.Get());
        _sliderLineWidth.onValueChanged.AddListener(SetLineWidth);

        SetFanWidth(fanWidth.Get());
        _fanWidth.onValueChanged.AddListener(SetFanWidth);

        SetInfraredFilterValue(infraredFileterValue.Get());
        _infraredFilter.onValueChanged.AddListener(SetInfraredFilterValue);

        // The stored 1-based level becomes a dropdown index clamped at 0, so a stored level of 0
        // or less shows the first option.
        int _backIdx = (int)duckHunterLevel.Get() - 1 < 0 ? 0 : (int)duckHunterLevel.Get() - 1;
        _duckLevelDropdown.SetValueWithoutNotify(_backIdx);
        _duckLevelDropdown.onValueChanged.AddListener(SetDuckLevelTest);
    }

    [SerializeField]
    private Button _btnAdjusting;

    public bool bInitDoubleCrosshairShow(PlayerType playerType)
    {
        if (getDoubleCrosshairValue(playerType) != 1)
        {
            return false;
        }
        return true;
    }

    public int getDoubleCrosshairValue(PlayerType playerType)
    {
        // Any player type other than FirstPlayer reads the second player's value.
        if (playerType == PlayerType.FirstPlayer)
        {
            return (int)crosshairValue1P.Get();
        }
        return (int)crosshairValue2P.Get();
    }

    public void setDoubleCrosshairValue(PlayerType playerType, bool bshow)
    {
        if (playerType == PlayerType.FirstPlayer)
        {
            crosshairValue1P.Set((bshow) ? 1 : 0);
        }
        else
        {
            crosshairValue2P.Set((bshow) ? 1 : 0);
        }
    }
    public void onToggleSinglePoint()
    {
        if (!infraredCameraHelper.IsSinglePoint())
        {
            infraredCameraHelper.SetSinglePoint(true);
        }
        else
        {
            infraredCameraHelper.SetSinglePoint(false);
        }
    }

    public void SetSinglePoint(bool value, ScreenPointTypeEnum screenPointType = ScreenPointTypeEnum.None)
    {
        // Needs the helper's screen locate, so nothing happens before it exists. Offsets are
        // reapplied after the mode change because InitCenterOffsets picks the set by mode.
        if (!infraredCameraHelper.getScreenLocate())
        {
            return;
        }
        infraredCameraHelper.SetSinglePoint(value);

        InitCenterOffsets(PlayerType.FirstPlayer, screenPointType);
        InitCenterOffsets(PlayerType.SecondPlayer, screenPointType);
        Debug.Log("设置是否是单模式:" + value + ",screenPointType:" + screenPointType);
    }

    [Header("红外点")]
    [SerializeField]
    private Button _infraredOffsetBtn1P;
    [SerializeField]
    private Button _infraredOffsetBtn2P;
    /// <summary>
    /// Each button captures the current spot position of its own player as that player's
    /// half-screen offset.
    /// </summary>
    public void InitOffsetBtns()
    {
        _infraredOffsetBtn1P.onClick.AddListener(() =>
        {
            SetAdjustPointsOffset(PlayerType.FirstPlayer);
        });

        _infraredOffsetBtn2P.onClick.AddListener(() =>
        {
            SetAdjustPointsOffset(PlayerType.SecondPlayer);
        });
    }
    public void InitCenterOffsets(PlayerType playerType, ScreenPointTypeEnum screenPointType = ScreenPointTypeEnum.None)
    {
        if (!infraredCameraHelper.getScreenLocate())
        {
            return;
        }
        // Single-point mode applies the shared offsets regardless of playerType, so calling this
        // for both players applies them twice.
        if (infraredCameraHelper.IsSinglePoint())
        {
            infraredCameraHelper.SetCenterOffset(cameraLocationValue.Get(), "CameraLocation");
            infraredCameraHelper.SetCenterOffset(screenUVValue.Get(), "ScreenUV");
        }
        else
        {
            // With None, the half-screen pair is applied first and the full-screen pair second
            // under the same keys, so the full-screen values are set last.
            if(screenPointType == ScreenPointTypeEnum.None || screenPointType == ScreenPointTypeEnum.HalfScreen)
            {
                infraredCameraHelper.SetCenterOffsets(playerType, (playerType == PlayerType.FirstPlayer) ? cameraLocationValue1P.Get() : cameraLocationValue2P.Get(), "CameraLocation");
                infraredCameraHelper.SetCenterOffsets(playerType, (playerType == PlayerType.FirstPlayer) ? screenUVValue1P.Get() : screenUVValue2P.Get(), "ScreenUV");
            }

            if (screenPointType == ScreenPointTypeEnum.None || screenPointType == ScreenPointTypeEnum.FullScreen)
            {
                infraredCameraHelper.SetCenterOffsets(playerType, (playerType == PlayerType.FirstPlayer) ? cameraLocationValue1P_full.Get() : cameraLocationValue2P_full.Get(), "CameraLocation");
                infraredCameraHelper.SetCenterOffsets(playerType, (playerType == PlayerType.FirstPlayer) ? screenUVValue1P_full.Get() : screenUVValue2P_full.Get(), "ScreenUV");
            }
        }
    }
    public void RevokeCenterOffsets()
    {
        if (!infraredCameraHelper.getScreenLocate())
        {
            return;
        }
        infraredCameraHelper.RevokeCenterOffsets();
    }
    public void ResetCenterOffsets()
    {
        if (!infraredCameraHelper.getScreenLocate())
        {
            return;
        }
        infraredCameraHelper.ResetCenterOffsets();
    }

    public void SetAdjustPointsOffset(PlayerType playerType)
    {
        if (!infraredCameraHelper.getScreenLocate())
        {
            return;
        }
        if (infraredCameraHelper.GetUVCCameraInfo() == null)
        {
            return;
        }
        // Spot 0 belongs to the first player and spot 1 to the second. The buffer needs at least
        // two entries for the second player, and a player whose CameraLocation is null is left
        // unchanged.
        InfraredSpot[] infraredSpots = infraredCameraHelper.getScreenLocate().infraredSpotBuffer;
        if (infraredSpots != null)
        {
            if (playerType == PlayerType.FirstPlayer)
            {
                if (infraredSpots[0].CameraLocation != null)
                {
                    // CameraLocation和ScreenUV位置
                    if (infraredCameraHelper.IsSinglePoint())
                    {
                        // In single-point mode the offset is computed from the spot and stored but
                        // not pushed back here. InitCenterOffsets or InitCenterOffset applies it
                        // later; an InfraredGuider present in the scene updates its title.
                        var cameraLocation = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[0].CameraLocation, "CameraLocation");
                        cameraLocationValue.Set(cameraLocation);
                        var screenUV = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[0].ScreenUV, "ScreenUV");
                        screenUVValue.Set(screenUV);

                        InfraredGuider ig = GameObject.FindObjectOfType<InfraredGuider>();
                        if (ig != null)
                        {
                            ig.gameObject.GetComponent<InfraredGuider>().SetTitleAfterCalibration();
                        }
                    }
                    else
                    {
                        // In double-point mode the first player passes true and the second false
                        // to GetCenterOffset. Each result is stored and applied immediately.
                        var cameraLocation = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[0].CameraLocation, true, "CameraLocation");
                        cameraLocationValue1P.Set(cameraLocation);
                        infraredCameraHelper.SetCenterOffsets(playerType, cameraLocation, "CameraLocation");
                        var screenUV = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[0].ScreenUV, true, "ScreenUV");
                        screenUVValue1P.Set(screenUV);
                        infraredCameraHelper.SetCenterOffsets(playerType, screenUV, "ScreenUV");

                    }

                }
            }


            if (playerType == PlayerType.SecondPlayer)
            {
                if (infraredSpots[1].CameraLocation != null)
                {
                    var cameraLocation = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[1].CameraLocation, false, "CameraLocation");
                    cameraLocationValue2P.Set(cameraLocation);
                    infraredCameraHelper.SetCenterOffsets(playerType, cameraLocation, "CameraLocation");
                    var screenUV = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[1].ScreenUV, false, "ScreenUV");
                    screenUVValue2P.Set(screenUV);
                    infraredCameraHelper.SetCenterOffsets(playerType, screenUV, "ScreenUV");
                }
            }

        }

    }


    public void SetAdjustPointsOffset_full(PlayerType playerType)
    {
        if (!infraredCameraHelper.getScreenLocate())
        {
            return;
        }
        if (infraredCameraHelper.GetUVCCameraInfo() == null)
        {
            return;
        }
        if (infraredCameraHelper.IsSinglePoint()) // CameraLocation和ScreenUV第四步只有双屏才有意义
        {
            return;
        }
        // Same buffer rules as SetAdjustPointsOffset, but the results go to the _full fields and
        // use the overload without the player flag.
        InfraredSpot[] infraredSpots = infraredCameraHelper.getScreenLocate().infraredSpotBuffer;
        if (infraredSpots != null)
        {
            if (playerType == PlayerType.FirstPlayer)
            {
                if (infraredSpots[0].CameraLocation != null)
                {

                    var cameraLocation = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[0].CameraLocation, "CameraLocation");
                    cameraLocationValue1P_full.Set(cameraLocation);
                    infraredCameraHelper.SetCenterOffsets(playerType, cameraLocation, "CameraLocation");
                    var screenUV = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[0].ScreenUV, "ScreenUV");
                    screenUVValue1P_full.Set(screenUV);
                    infraredCameraHelper.SetCenterOffsets(playerType, screenUV, "ScreenUV");
                }
            }

            if (playerType == PlayerType.SecondPlayer)
            {
                if (infraredSpots[1].CameraLocation != null)
                {

                    var cameraLocation = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[1].CameraLocation, "CameraLocation");
                    cameraLocationValue2P_full.Set(cameraLocation);
                    infraredCameraHelper.SetCenterOffsets(playerType, cameraLocation, "CameraLocation");
                    var screenUV = infraredCameraHelper.GetCenterOffset((Vector2)infraredSpots[1].ScreenUV, "ScreenUV");
                    screenUVValue2P_full.Set(screenUV);
                    infraredCameraHelper.SetCenterOffsets(playerType, screenUV, "ScreenUV");
                    Debug.Log("设置点2");
                }
            }

        }

    }

    public Button toggleButton;
    public RectTransform cameraObj1;


    private Vector2 originalSize;
    private Vector2 originalAnchoredPosition;
    private Vector2 originalAnchorMin;
    private Vector2 originalAnchorMax;
    private int originalSiblingIndex;
    /// <summary>
    /// Read by UpdateInfraredCamera so that fullscreen always shows the raw feed and leaves the
    /// line generators to the toggles.
    /// </summary>
    private bool isFullscreen = false;


    [SerializeField]
    private Text _calibrationFixedText;
    [SerializeField]
    private Text _cameraSizeText;
    [SerializeField]
    private Text _quadUnityVectorListText;
    public void SetInfraredFilterValue(float v)
    {
        // Without a screen locate nothing happens, not even storing the value or updating the
        // label.
        if (!infraredCameraHelper.getScreenLocate())
        {
            return;
        }
        infraredFileterValue.Set(v);
        _infraredFilter.SetValueWithoutNotify(infraredFileterValue.Get());
        _infraredFilter.transform.Find("Value").GetComponent<Text>().text = infraredFileterValue.Get().ToString("f1");
        infraredCameraHelper.SetInfraredLocateBrightnessThreshold(infraredFileterValue.Get());
    }
    public void resetInfraredPlayerPrefs()
    {
        // The first key is per user, so LoginMgr.myUserInfo must already be set.
        PlayerPrefs.DeleteKey("entry-guider-infrared-" + LoginMgr.myUserInfo.id);
        PlayerPrefs.DeleteKey("hideInfraredBowAndArrow");
    }

    public void SetCalibrationFixedText(UnityEngine.Vector2 v)
    {
        // Shown as "x*y". Example: (320,240) gives "320*240".
        this._calibrationFixedText.text = v.x + "*" + v.y;
    }
    public void SetCameraSizeText(UnityEngine.Vector2 v)
    {
        this._cameraSizeText.text = v.x + "*" + v.y;
    }
    public void SetQuadUnityVectorListText(string v)
    {
        this._quadUnityVectorListText.text = v;
    }

    /// <summary>
    /// 游戏内部异常，记录日志。
    /// </summary>
    /// <param name="logString"></param>
    /// <param name="stackTrace"></param>
    /// <param name="type"></param>
    public void HandleLog(string logString, string stackTrace, LogType type)
    {

        // Only errors and exceptions are written; warnings and plain logs are ignored.
        if (type == LogType.Exception || type == LogType.Error)
        {
            SaveLogToFile(logString, stackTrace);
        }
    }

    /// <summary>
    /// message：日志消息，stackTrace：日志的堆栈信息
    /// </summary>
    /// <param name="message"></param>
    /// <param name="stackTrace"></param>
    private void SaveLogToFile(string message, string stackTrace)
    {
        // 定义日志文件路径
        string filePath = Path.Combine(Application.persistentDataPath, "crash_log.txt");
        // This Debug.Log raises logMessageReceived again with LogType.Log, which HandleLog
        // ignores, so no loop occurs. AppendAllText creates the file on first use.
        Debug.Log("Log file saved at: " + filePath);
        // 将日志写入文件
        File.AppendAllText(filePath, message + "\n" + stackTrace + "\n\n");
    }
}
