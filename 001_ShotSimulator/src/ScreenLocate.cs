using zaldarel.Geometry2D.Float;
using o0.OpenCV;
using zaldarel.Project;
using o0InfraredLocate.CALRAREX;
using InfraredManager;
using VELVARO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CameraInfo = VELVARO.UVCManager.CameraInfo;
#if UNITY_ANDROID
using Vector = zaldarel.Geometry2D.Float.Vector;
#else
#endif


[RequireComponent(typeof(Canvas))]
public class ScreenLocate : o0InfraredCameraHandler
{
    public InfraredCameraHelper InfraredCameraHelper;
    //---------------------------------------------------------------------------------------------------
    const string TAG = "ScreenLocate#";
    Platform mPlatform = Platform.Android;
    public CameraInfo mUVCCameraInfo;
    Texture mUVCTexture;
    Texture2D mUVCTexture2D;

    public     Text             Info;
    public List<RectTransform> CrosshairInCamera;
    public List<RectTransform> CrosshairInScreen;

    public RectTransform ScreenQuad;
    public Toggle        SaveToggle;
    public Toggle        FullScreenToggle;
    public Toggle        SingleToggle;
    public CALRAREX.LineGenerator UILineGenerator;
    public bool          ShowScreenQuad          = false;

    public List<RawImage> outputRawImages;
    public RawImage       FullScreenImage;
    public PixelCheaker   ScreenPixelCheaker;
    readonly Texture2D[]     outputTexture2D = new Texture2D[8];

    public  bool                  DebugOnCALRAREXDemo = false;
    private Vector                cameraSize;
    public  List<Texture2D>       DebugScreenImages   = new List<Texture2D>();
    private bool                  bIdentifyRed        = true;
    private bool                  bIdentifyGreen      = true;
    //---------------------------------------------------------------------------------------------------
    public Text m_UITime;
    private const  float       m_UIUpdateInterval = 0.1f;
    private float       m_UIUpdateTimer;
    int         m_ValidHistoryFrames;
    List<float> m_History = new List<float>(100);
    float m_AverageTime = float.NaN;
    float m_MedianTime = float.NaN;
    float m_MinTime = float.NaN;
    float m_MaxTime = float.NaN;
    public float updateInterval = 0.5f;

    double lastInterval;
    int    frames;
    float  fps;
    public Text m_FPS;

    float   pcBrightnessOld;
    float   pcContrastOld;


    Vector2 OldCameraLocationOffset { get; set; } = new Vector2(0, 0);
    Vector2 OldUVOffset { get; set; } = new Vector2(0, 0);
    Vector2[] CameraLocationOffsets { get; set; } = new[] {Vector2.zero, Vector2.zero};
    Vector2[] UVOffsets { get; set; } = new[] {Vector2.zero, Vector2.zero};

    Vector2[] OldCameraLocationOffsets { get; set; } = new[] {Vector2.zero, Vector2.zero};
    Vector2[] OldUVOffsets { get; set; } = new[] {Vector2.zero, Vector2.zero};

    #region InfraredCameraHandler : IInfraredLocateCameraController
    InfraredLocate  infraredLocate;
    ScreenIdentification   screenIdentification;

    RectTransform          canvas;
    
    private enum Mode
    {
        InfraredLocate,
        ScreenMap,
        ScreenLocateManual,
    }

    private enum Platform
    {
        Window,
        Android,
    }

    public enum ScreenIdentificationTag
    {
        Manual,
        SemiAuto,
        Auto,
    }

    Mode mode;

    [NonSerialized]
    public RectTransform BackQuad = null;

    private bool bInitScreenIdentificationAndInfraredLocate = false;

    int brightness;

    #endregion


    public bool IsScreenLoateOK()
    {
        return screenIdentification != null && screenIdentification.Screen != null && screenIdentification.Screen.Active;
    }

    public bool IsScreenLocateManualDoing()
    {
        return mode == Mode.ScreenLocateManual;
    }

    #region 
    Vector2 EnterResolution;
    int EnterBrightness;
    int EnterSaturation;
    DateTime m_firstTime;
    DateTime m_secondTime;
    public Texture2D EnterScreenLocateManual()
    {
        CreateUVCTexture2DIfNeeded();

        Texture2D autoLightMap = CALRAREX.Unity.Extension.calrarexAutoLight(mUVCTexture2D, 0);
        mode = Mode.ScreenLocateManual;

        return autoLightMap;
    }

    public void QuitScreenLocateManual(List<Vector2> points)
    {
        if (points != null && points.Count == 4)
        {
            Vector2 size = getUVCCameraInfoSize;
            Debug.Log("QuitScreenLocateManual Size:" + size.ToString());
            QuadrilateralInCamera quadrilateralInCamera = new QuadrilateralInCamera(
                new Vector(points[0].x * size.x, points[0].y * size.y),
                new Vector(points[1].x * size.x, points[1].y * size.y),
                new Vector(points[3].x * size.x, points[3].y * size.y),
                new Vector(points[2].x * size.x, points[2].y * size.y),
                size.o0Vector());
            screenIdentification.QuadManual = quadrilateralInCamera;
            Debug.Log(string.Format("[ScreenLocate] 记录手动数据: {0}", quadrilateralInCamera));
        }
        ToMode(Mode.InfraredLocate);
    }
    public void QuadUnityVectorListToScreenQuad(List<Vector2> points)
    {
        if (points != null && points.Count == 4)
        {
            Vector2 size = getUVCCameraInfoSize;
            screenIdentification?.SetScreenQuad(new QuadrilateralInCamera(
                new Vector(points[0].x * size.x, points[0].y * size.y),
                new Vector(points[1].x * size.x, points[1].y * size.y),
                new Vector(points[2].x * size.x, points[2].y * size.y),
                new Vector(points[3].x * size.x, points[3].y * size.y),
                size.o0Vector()));
        }
        ToMode(Mode.InfraredLocate);
    }
    public void EnterScreenLocateManualAuto()
    {
        BtnScreenLocate();
    }

    int Capture = 30;

    int Delay = 30;


    public void SetCapture(int value)
    {
        Capture = value;
    }

    public void SetDelay(int value)
    {
        Delay = value;
    }


    public void SyncInfraredDemo()
    {
        if (quadUnityVectorList.Count == 0)
            return;
        
        Debug.Log("[ScreenLocate] SyncInfraredDemo : " + PrintVector2List(quadUnityVectorList));
        FindObjectOfType<InfraredDemo>()?.SetLocatePointsToCameraRender(quadUnityVectorList,1,1);
    }

    public void SyncInfraredScreenPositioningView()
    {
        if (quadUnityVectorList.Count == 0)
            return;
        FindObjectOfType<InfraredScreenPositioningView>()?.SyncScreenPosition();
    }

    public static List<Vector2> quadUnityVectorList = new List<Vector2>();
    #endregion

    #region InfraredCameraHandler : IInfraredLocateCameraController

    public InfraredSpot[] InfraredSpots { get => infraredSpotBuffer; }
    public InfraredSpot InfraredSpotSingle { get => infraredSpotBuffer[0]; }

    public InfraredSpot[] infraredSpotBuffer
    {
        get
        {

            if (!IsSinglePoint())
            {
                return infraredLocate.InfraredSpotBuffer.Reverse().ToArray();
            }
            {
                return infraredLocate.InfraredSpotBuffer;
            }
        }
    }

    public QuadrilateralInCamera CurrentScreenQuad { get => screenIdentification.Screen.QuadInCamera; }

    public bool SelectScreenAfterLocate(ScreenIdentificationTag tag)
    {
        return ScreenIdentification.SelectScreenAfterLocate(tag);
    }
    public QuadrilateralInCamera LastQuadState(ScreenIdentificationTag tag)
    {
        return tag switch
        {
            ScreenIdentificationTag.Manual => ScreenIdentification.QuadManual,
            ScreenIdentificationTag.SemiAuto => ScreenIdentification.QuadSemiAuto,
            ScreenIdentificationTag.Auto => ScreenIdentification.QuadAuto,
            _ => null,
        };
    }
    public bool[] LastQuadSemiAutoState()
    {
        return screenIdentification.LastQuadSemiAutoState;
    }

    public Texture2D[] OutputTextures { get => outputTexture2D; }

    public Vector2 CameraLocationOffset
    {
        get => infraredLocate?.CameraLocationOffset ?? Vector2.zero;
        set => infraredLocate?.SetCameraLocationOffset(value);
    }
    public Vector2[] curCameraLocationOffsets
    {
        get => CameraLocationOffsets;
        set
        {
            if (value.Length == 2)
            {
                CameraLocationOffsets = value;
            }
                
        }
    }
    public Vector2   UVOffset { 
        get => infraredLocate?.UVOffset ?? Vector2.zero;
        set => infraredLocate?.SetUVOffset(value);
    }

    public Vector2[] curUVOffsets {
        get => UVOffsets;
        set
        {
            if (value.Length == 2)
            { 
                UVOffsets = value;
            }
        } 
            
    }
    public bool bSinglePoint { get => infraredLocate?.bSinglePoint ?? true; }

    public bool getUVCCameraInfo
    {
        get
        {
            if (mUVCCameraInfo == null) return false;
            else return true;
        }
    }
    public Vector2 getUVCCameraInfoSize
    {
        get
        {
            if (!getUVCCameraInfo)
            {
                return new Vector2(320, 240);
            }
            return mUVCCameraInfo.Size;
        }
    }
    public Texture getUVCTexture { get => mUVCTexture; }
    public Texture setUVCTexture { set => mUVCTexture = value; }
    public float ReDoLocateCalibrationRatio { get; private set; }

    public void SetCameraSize(Vector size)
    {
        cameraSize = size;
    }

    public override Vector CameraSize { get => cameraSize; }

    public float pcBrightness { get; set; }
    public float pcContrast { get; set; }

    public ScreenIdentification ScreenIdentification { get => screenIdentification; }

    private bool bAutomaticRecognition { get; set; }
    private bool bAutomaticRecognitionStart { get; set; }
    private bool bAutomaticRecognitionEnd { get; set; }

    #endregion

    #region MonoBehaviour
    public static ScreenLocate Main { get; private set; }

    public static void AutoLightPixels(Color[] pixels, int width, int height)
    {
        if (Main.DebugOnCALRAREXDemo)
        {
            Texture2D texture2D = o0InfraredLocate.CALRAREX.Extension.calrarexAutoLightSimple(pixels, width, height);
            DebugTexture(7, texture2D);
            try
            {
                Main.FullScreenImage.texture = texture2D;
            }
            catch
            {
            }
        }
    }

    public static void DebugTexture(int index, Texture2D texture)
    {
        LateDestory(Main.outputTexture2D[index]);
        Main.outputTexture2D[index] = texture;
        try
        {
            Main.outputRawImages[index].texture = texture;
        }
        catch
        {
        }

    }
    static void LateDestory(UnityEngine.Object o)
    {
        Main.StartCoroutine(Main.LateDestoryIEnum(o));
    }

    public static void SetScreen(Color? color = null)
    {
        if (Main.BackQuad == null)
        {
            var vs = GameObject.Find("WebCameraView").GetComponent<RectTransform>().Find("Background");
            Main.BackQuad = vs.GetChild(0).GetComponent<RectTransform>();
        }
        Main.BackQuad.parent.gameObject.SetActive(color.HasValue);
        Main.BackQuad.GetComponent<RawImage>().color = color ?? UnityEngine.Color.black;

    }
    public static void SetScreen(Rect rect,Color? color = null)
    {
        if (Main.BackQuad == null)
        {
            var vs = GameObject.Find("WebCameraView").GetComponent<RectTransform>().Find("Background");
            Main.BackQuad = vs.GetChild(0).GetComponent<RectTransform>();
        }
        Main.BackQuad.parent.gameObject.SetActive(color.HasValue);
        Main.BackQuad.anchorMin = rect.min;
        Main.BackQuad.anchorMax = rect.max;
        Main.BackQuad.GetComponent<RawImage>().color = color ?? UnityEngine.Color.black;
    }

    private static void DebugBackQuad(Rect? rect = null)
    {
        if (Main.BackQuad)
        {
            Main.BackQuad.parent.GetComponent<RawImage>().enabled = false;
            Main.BackQuad.GetComponent<RawImage>().color = UnityEngine.Color.white;
            Main.BackQuad.parent.gameObject.SetActive(!Main.BackQuad.parent.gameObject.activeSelf);
            if(rect.HasValue)
            {
                Main.BackQuad.anchorMin = rect.Value.min;
                Main.BackQuad.anchorMax = rect.Value.max;
            }
            
        }
    }


    private void Awake()
    {
        if (Main != null)
            throw new Exception("[ScreenLocaer] 不允许多个实例");
        Main = this;
        DebugOnCALRAREXDemo = false;
    }

    private void OnDestroy()
    {
    }

    void Start()
    {   
        canvas = transform.GetComponent<RectTransform>();
        mode = Mode.InfraredLocate;
        if (DebugScreenImages.Count != 0 && DebugOnCALRAREXDemo)
        {
            screenIdentification = new ScreenIdentification(this);
            screenIdentification.LocateScreen();
        }
        ReDoLocateCalibrationRatio = 0.125f;

        for (int i = 0; i < m_History.Capacity; i++)
        {
            m_History.Add(0f);
        }

        lastInterval = Time.realtimeSinceStartup;
        frames = 0;

    }

    private void AlgorithmInit()
    {
        if (screenIdentification == null)
        {
            screenIdentification = new ScreenIdentification(this);
            Debug.Log("[ScreenLocate] 初始化屏幕识别");
            screenIdentification.OnLocateScreenEnd += OnLocateScreenEnd;
            InfraredCameraHelper?.InitScreenLocateManual();
        }

        if (infraredLocate == null)
        {
            infraredLocate = new InfraredLocate(this, screenIdentification.Screen);
            cameraSize = new Vector(getUVCCameraInfoSize.x, getUVCCameraInfoSize.y);
            InfraredSpot.RefreshMinVerifyLength(new Vector(getUVCCameraInfoSize.x, getUVCCameraInfoSize.y));
            Debug.Log($"[ScreenLocate] 初始化红外灯识别, 当前相机分辨率: {CameraSize.x}×{CameraSize.y}，红外算法追踪距离: {InfraredSpot.MinVerifyLength}");
            if (SingleToggle != null)
            {
                infraredLocate.SetSinglePoint(SingleToggle.isOn);
                SingleToggle.onValueChanged.AddListener((i)
                    =>
                {
                    infraredLocate.SetSinglePoint(i);
                });
            }
        }

        if (screenIdentification != null && infraredLocate != null && !bInitScreenIdentificationAndInfraredLocate)
        {
            InfraredCameraHelper?.InvokeOnScreenLocateIsReady();
            bInitScreenIdentificationAndInfraredLocate = true;
        }

    }

    IEnumerator LateDestoryIEnum(UnityEngine.Object o)
    {
        if (o)
        {
            yield return new WaitForEndOfFrame();
            Destroy(o);
        }
    }

    public void WebCamIsReady(Texture texture)
    {
        mPlatform = Platform.Window;
        mUVCTexture = texture;
        mUVCCameraInfo = new CameraInfo(mUVCTexture);
        brightness = 0;
        InfraredCameraHelper?.InvokeOnUVCIsReady(mUVCCameraInfo);
    }

    public void UVCIsReady(CameraInfo cameraInfo)
    {
        mPlatform = Platform.Android;
        mUVCTexture = cameraInfo.previewTexture;
        mUVCCameraInfo = cameraInfo;
        Debug.Log("UVCIsReady:" + mUVCCameraInfo?.ToString());
        InfraredCameraHelper?.InvokeOnUVCIsReady(mUVCCameraInfo);
    }

    public void UVCUpdate(bool bChange)
    {
        mUVCTexture = mUVCCameraInfo.previewTexture;
        Debug.Log("[ScreenLocate] UVCUpdate:" + mUVCCameraInfo?.ToString() + ",bChange:" + bChange.ToString());

        InfraredCameraHelper?.InvokeOnUVCIsUpdate();

        if (bAutomaticRecognitionStart)
        {
            bAutomaticRecognitionStart = false;
            Debug.Log("[ScreenLocate] UVCUpdate 开始自动识别 Capture:" + Capture.ToString() + " ,Delay: " + Delay.ToString());
            screenIdentification.LocateScreen(Capture, Delay);
        }
        
        if (bAutomaticRecognitionEnd)
        {
            bAutomaticRecognitionEnd = false;
            Debug.Log("[ScreenLocate] UVCUpdate 结束捕获，当前摄像机分辨率为: " + mUVCCameraInfo.Size.ToString());
            bAutomaticRecognition = false;
        }
    }

    public void UpdateQuadUnityVectorList()
    {        
        quadUnityVectorList = screenIdentification.Screen.QuadInCamera.GetUnityVertexNormalizedList();
        SaveScreenLocateVectorList();
    }

    public void SetInfraredLocateBrightnessThreshold(float value)
    {
        if (infraredLocate != null)
        {
            infraredLocate.SetBrightnessThreshold(value);
            Debug.Log("SetBrightnessThreshold:" + value.ToString());
        }

        
    }

    void Update()
    {
        if (mUVCCameraInfo == null)
            return;
        AlgorithmInit();
        if(mUVCCameraInfo != null && mUVCCameraInfo.IsPreviewing)
        {
            // 正在解析数据，阻断主界面对红外数据的解析
            if (BluetoothAim.ins?.status == BluetoothStatusEnum.ConnectSuccess && 
                AimHandler.ins && AimHandler.ins.bRuning9Axis())
            {
                return;
            }

            CreateUVCTexture2DIfNeeded((int)getUVCCameraInfoSize.x, (int)getUVCCameraInfoSize.y);
            if (!screenIdentification.Update(mUVCTexture2D))
            {
                if (RefreshCameraSize())
                {
                    if(screenIdentification.Screen.QuadInCamera != null)
                    {
                        quadUnityVectorList = screenIdentification.Screen.QuadInCamera.GetUnityVertexNormalizedList();
                        if (!ContainsNaN(quadUnityVectorList))
                        {
                            SaveScreenLocateVectorList();
                            InfraredCameraHelper?.InvokeOnUVCPosUpdate(quadUnityVectorList);
                            Debug.Log("[ScreenLocate] RefreshCameraSize 屏幕size改变：[" + ((int)getUVCCameraInfoSize.x).ToString() + "," + ((int)getUVCCameraInfoSize.y).ToString()+ "]");
                            Debug.Log("[ScreenLocate] RefreshCameraSize 屏幕size改变，刷新quadUnityVectorList:" + PrintVector2List(quadUnityVectorList));
                        }
                        else
                        {
                            Debug.LogError("[ScreenLocate] RefreshCameraSize 屏幕size改变，存在NaN值，重新校准:" + PrintVector2List(quadUnityVectorList));
                        }
                    }
                        
                    if (DebugOnCALRAREXDemo)
                    {
                        Main.ShowScreen(screenIdentification.Screen.QuadInCamera);
                    }
                }

                if (CameraSize.x != mUVCTexture2D.width || CameraSize.y != mUVCTexture2D.height)
                {
                    Debug.Log($"<color=red>[ScreenLocate] 分辨率不匹配，相机分辨率为: {getUVCCameraInfoSize}, mUVCTexture2D纹理尺寸: {mUVCTexture2D.width}×{mUVCTexture2D.height}</color>");
                    return;
                }


                Color[] cameraPixels = mUVCTexture2D.GetPixels();

                AutoLightPixels(cameraPixels, CameraWidth, CameraHeight);
                InfraredUpdate(cameraPixels);
                if (mode == Mode.ScreenLocateManual)
                {
                    for (int i = 0; i < infraredSpotBuffer.Length; i++)
                    {
                        if (infraredSpotBuffer[i].CameraLocation.HasValue)
                        {
                            Vector2 crosshairPosition = infraredSpotBuffer[i].CameraLocation.Value.pixelToLocalPosition_AnchorCenter(CameraSize, FullScreenImage.rectTransform.rect);
                            CrosshairInCamera[i].gameObject.SetActive(true);
                            CrosshairInCamera[i].anchoredPosition = crosshairPosition;
                        }
                        else
                        {
                            CrosshairInCamera[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                if (mode == Mode.InfraredLocate)
                {
                    if (mPlatform == Platform.Window)
                    {
                        for (int i = 0; i < infraredSpotBuffer.Length; i++)
                        {
                            if (infraredSpotBuffer[i].CameraLocation.HasValue)
                            {
                                Vector2 crosshairPosition = infraredSpotBuffer[i].CameraLocation.Value.pixelToLocalPosition_AnchorCenter(CameraSize, outputRawImages[0].rectTransform.rect);
                                CrosshairInCamera[i].gameObject.SetActive(true);
                                CrosshairInCamera[i].anchoredPosition = crosshairPosition;
                            }
                            else
                            {
                                CrosshairInCamera[i].gameObject.SetActive(false);
                            }
                        }
                    }


                    if (infraredSpotBuffer.Length > 0)
                    {
                        if (bSinglePoint)
                        {
                            int index = 0;
                            if (infraredSpotBuffer[index].ScreenUV.HasValue)
                            {
                                onFilterPos(infraredSpotBuffer[index].ScreenUV.Value);
                                onCameraLocationToUVOffset(infraredSpotBuffer[index].CameraLocation.Value);
                                InfraredCameraHelper?.InvokeOnPositionUpdate(targetPos, targetCameraLocation);

                            }
                            
                        }   
                        else
                        {
                            if (infraredSpotBuffer[0].ScreenUV.HasValue)
                            {
                                onFilterPos2(infraredSpotBuffer[0].ScreenUV.Value,0);
                            }
                            if (infraredSpotBuffer[1].ScreenUV.HasValue)
                            {
                                onFilterPos2(infraredSpotBuffer[1].ScreenUV.Value,1);
                            }
                            if (infraredSpotBuffer[0].CameraLocation.HasValue)
                            {
                                if (infraredSpotBuffer[0].CameraLocation.HasValue)
                                {
                                    onCameraLocationToUVOffset(infraredSpotBuffer[0].CameraLocation.Value,0);
                                }
                            }
                            if (infraredSpotBuffer[1].CameraLocation.HasValue)
                            {
                                if (infraredSpotBuffer[1].CameraLocation.HasValue)
                                {
                                    onCameraLocationToUVOffset(infraredSpotBuffer[1].CameraLocation.Value,1);
                                }
                            }
                            InfraredCameraHelper?.InvokeOnPositionUpdate2(_targetPoints2, _targetCameraLocationPoints2);
                        }
                    }
                }
                else if (mode == Mode.ScreenMap)
                {
                    if (!DebugOnCALRAREXDemo) return;
                    for (int i = 0; i < infraredSpotBuffer.Length; i++)
                    {
                        if (infraredSpotBuffer[i].ScreenUV.HasValue)
                        {
                            Vector2 crosshairPosition = infraredSpotBuffer[i].ScreenUV.Value.pixelToLocalPosition_AnchorCenter(new Vector2(1, 1), canvas.rect);

                            CrosshairInScreen[i].gameObject.SetActive(true);
                            CrosshairInScreen[i].anchoredPosition = crosshairPosition;
                        }
                        else
                        {
                            CrosshairInScreen[i].gameObject.SetActive(false);
                        }
                    }
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        ToMode(Mode.InfraredLocate);
                    }
                }

            }
        }
        if (DebugOnCALRAREXDemo)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                SelectScreenAfterLocate(ScreenIdentificationTag.Manual);
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                SelectScreenAfterLocate(ScreenIdentificationTag.SemiAuto);
            }
            if (Input.GetKeyDown(KeyCode.C))
            {
                SelectScreenAfterLocate(ScreenIdentificationTag.Auto);
            }
        }
    }

    public void InfraredUpdate(Color[] cameraPixels)
    {
        infraredLocate.InfraredUpdate(cameraPixels);
        if (DebugOnCALRAREXDemo)
            DebugPixelSpotArea(infraredLocate.DebugAreas);
    }

    Vector2 targetPos = Vector2.zero;
    Vector2 targetCameraLocation = Vector2.zero;
    public float filterDis = 3f;

    private void onFilterPos(Vector2 _vector2Pos)
    {
        Vector2 vector2Pos = new Vector2((_vector2Pos.x - UVOffset.x) * UnityEngine.Screen.width, (_vector2Pos.y - UVOffset.y) * UnityEngine.Screen.height);
        if (UnityEngine.Vector2.Distance(vector2Pos, targetPos) >= filterDis)
        {
            targetPos = vector2Pos;
        }
    }
    private void onCameraLocationToUVOffset(Vector2 _vector2Pos)
    {
        Vector2 vector2Pos = new Vector2(_vector2Pos.x - CameraLocationOffset.x, _vector2Pos.y - CameraLocationOffset.y);
        targetCameraLocation = vector2Pos;
    }

    Vector2[] _targetPoints2                = new []{Vector2.zero,Vector2.zero}; 
    Vector2[] _targetCameraLocationPoints2  = new[] { Vector2.zero, Vector2.zero }; 
    private void onFilterPos2(Vector2 _vector2Pos,int index)
    {
        Vector2 vector2Pos = new Vector2((_vector2Pos.x - UVOffsets[index].x) * UnityEngine.Screen.width, (_vector2Pos.y - UVOffsets[index].y) * UnityEngine.Screen.height);
        if (UnityEngine.Vector2.Distance(vector2Pos, _targetPoints2[index]) >= filterDis)
        {
            _targetPoints2[index] = vector2Pos;
        }
    }

    private void onCameraLocationToUVOffset(Vector2 _vector2Pos,int index)
    {
        Vector2 vector2Pos = new Vector2(_vector2Pos.x - CameraLocationOffsets[index].x, _vector2Pos.y - CameraLocationOffsets[index].y);
        _targetCameraLocationPoints2[index] = vector2Pos;
    }

    #endregion

    public void DebugPixelSpotArea(List<PixelSpotArea> areas)
    {
        if (areas != null)
        {
            Info.transform.GetChild(0).GetComponent<Text>().text = $"areas.Count: {areas.Count}";
            PixelSpotArea max = null;
            PixelSpotArea min = null;
            foreach (var area in areas)
            {
                if (max == null || area.Radius > max.Radius)
                {
                    min = max;
                    max = area;
                }
                else if (min == null || area.Radius > min.Radius)
                {
                    min = area;
                }

            }

            Texture2D texture = new Texture2D(CameraWidth, CameraHeight);
            Color[] pixels = new Color[texture.width * texture.height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.black;
            }
            texture.SetPixels(pixels);
            if (max != null)
            {
                foreach (var pixel in max.Pixels0)
                {
                    texture.SetPixel((int)pixel.x, (int)pixel.y, Color.yellow);
                }
                foreach (var pixel in max.Pixels1)
                {
                    texture.SetPixel((int)pixel.x, (int)pixel.y, Color.white);
                }
            }
            if (min != null)
            {

                foreach (var pixel in min.Pixels0)
                {
                    texture.SetPixel((int)pixel.x, (int)pixel.y, Color.green);
                }
                foreach (var pixel in min.Pixels1)
                {
                    texture.SetPixel((int)pixel.x, (int)pixel.y, Color.blue);
                }
            }
            texture.Apply();
            DebugTexture(6, texture);
        }

    }
    #region BtnEvent

    public void BtnScreenLocate()
    {
        if(DebugScreenImages.Count != 0)
        {
            cameraSize = new Vector(DebugScreenImages[0].width, DebugScreenImages[0].height);
            WebCamIsReady(DebugScreenImages[0]);
            CreateUVCTexture2DIfNeeded();
        }
        OnLocateScreenEnter();
    }

    public void OnLocateScreenEnter()
    {
        bAutomaticRecognition = true;
        bAutomaticRecognitionStart = true;
        ResetScreenIdentification();
        EnterResolution = mUVCCameraInfo.Size;
        var ccr = mUVCCameraInfo.CurrentCalibrationResolution;
        Resize((int)ccr.x, (int)ccr.y);

        screenIdentification.LocateScreen();
        if (DebugOnCALRAREXDemo)
        {
            var m_webCam = GetComponent<CALRAREXWebCamera>();
            m_webCam.AdjustResolution(1920, 1080);
            mUVCCameraInfo.SetSize(m_webCam.webCamTexture.width, m_webCam.webCamTexture.height);
        }
    }

    public void OnLocateScreenEnd()
    {
        // 每次实验都Resize
        bAutomaticRecognitionEnd = true;
        Resize((int)EnterResolution.x, (int)EnterResolution.y);
        if (DebugOnCALRAREXDemo)
        {
            var m_webCam = GetComponent<CALRAREXWebCamera>();
            GetComponent<CALRAREXWebCamera>().AdjustResolution((int)EnterResolution.x, (int)EnterResolution.y);
            mUVCCameraInfo.SetSize(m_webCam.webCamTexture.width, m_webCam.webCamTexture.height);
        }

        if (screenIdentification.QuadAuto == null && screenIdentification.QuadSemiAuto == null)
        {
            InfraredCameraHelper?.InvokeOnUVCPosUpdate(new List<Vector2>());
            Debug.LogError("[ScreenLocate] OnLocateScreenEnd  屏幕未识别");
        }
    }

    public void Resize(int width, int height)
    {
        if (mUVCCameraInfo == null)
            return;
        Debug.Log($"[ScreenLocate] 开始修改分辨率 mUVCCameraInfo origin:[{mUVCCameraInfo.CurrentWidth},{mUVCCameraInfo.CurrentHeight}]=>target:[{width},{height}]");
    }



    public void ResizePC(int width, int height)
    {
        if (mUVCCameraInfo == null)
            return;
        
        mUVCCameraInfo.SetSize(width, height);
        Debug.Log("[ScreenLocate] Resize mUVCCameraInfo.SetSize: [" + mUVCCameraInfo.CurrentWidth.ToString() + "," + mUVCCameraInfo.CurrentHeight.ToString() + "]");
    }

    IEnumerator ResetWebCam(CALRAREXWebCamera pcWebCamera, int newWidth, int newHeight)
    {
        WebCamTexture webCamTexture = pcWebCamera.webCamTexture;
        webCamTexture.Stop();
        yield return new WaitForSeconds(0.5f);
        webCamTexture = new WebCamTexture(newWidth, newHeight);
        pcWebCamera.webCamTexture = webCamTexture;
        mUVCTexture = webCamTexture;
        yield return StartCoroutine(StartWebCam(pcWebCamera));
    }

    IEnumerator StartWebCam(CALRAREXWebCamera pcWebCamera)
    {
        WebCamTexture _webCamTexture = pcWebCamera.webCamTexture;
        _webCamTexture.Play();
        while (!_webCamTexture.isPlaying)
        {
            yield return null;
        }
        mUVCCameraInfo.SetSize(_webCamTexture.width, _webCamTexture.height);
        Debug.Log("[ScreenLocate] ResizePc mUVCCameraInfo.SetSize: [" + mUVCCameraInfo.CurrentWidth.ToString() + "," + mUVCCameraInfo.CurrentHeight.ToString() + "]");
    }


    public void BtnScreenMap()
    {
        ToMode(Mode.ScreenMap);
    }

    public void BtnScreenLocateManual()
    {
        ToMode(Mode.ScreenLocateManual);
    }
    public void ResetScreenIdentification()
    {
        screenIdentification.Screen.Active = false;
    }

    public void SetReDoLocateCalibrationRatio(float threshold)
    {
        ReDoLocateCalibrationRatio = 0.02f + 0.29999998f * threshold;
    }

    #endregion

    #region Debug
    public string PrintVector2List(List<Vector2> list)
    {
        if (screenIdentification == null || !screenIdentification.Screen.Active)
            return "[]";
        string s = "";
        if (list.Count == 4)
            s = "左下" + list[0].ToString() + ",右下" + list[1].ToString() + ",左上" + list[2].ToString() + ",右上" + list[3].ToString();
        else
            s = "count != 4 error";
        return s;
    }

    public bool ContainsNaN(List<Vector2> vectors)
    {
        foreach (Vector2 v in vectors)
        {
            if (float.IsNaN(v.x) || float.IsNaN(v.y))
            {
                return true;
            }
        }
        return false;
    }

    public void ShowScreen(RectTransform ScreenQuadObject, QuadrilateralInCamera screen)
    {
        if (screen == null)
        {
            Info.text = "识别屏幕失败";
            return;
        }
        Info.text = "已识别到屏幕";
        quadUnityVectorList = screen.GetUnityVertexNormalizedList();
        if (!ContainsNaN(quadUnityVectorList))
        {
            SaveScreenLocateVectorList();
            if (DebugOnCALRAREXDemo)
                SyncInfraredScreenPositioningView();
            InfraredCameraHelper?.InvokeOnUVCPosUpdate(quadUnityVectorList);
            Debug.Log("[ScreenLocate] ShowScreen 已识别到屏幕，更新quadUnityVectorList:" + PrintVector2List(quadUnityVectorList));
        }
        else
        {
            Debug.LogError("[ScreenLocate] RefreshCameraSize 屏幕size改变，存在NaN值，重新校准:" + PrintVector2List(quadUnityVectorList));
        }
    }

    public void ShowScreen(QuadrilateralInCamera screen)
    {
        ShowScreen(ScreenQuad, screen);
    }

    public static void SaveScreenLocateVectorList()
    {
        string serializedData = quadUnityVectorList.Count > 0 ?
            string.Join(";", quadUnityVectorList.Select(v => string.Format(CultureInfo.InvariantCulture, "{0},{1}", v.x, v.y))) :
            "";
        Debug.Log("SaveScreenLocateVectorList:  " + serializedData);
        PlayerPrefs.SetString("ScreenLocateVectorList", serializedData);
    }

    public static bool GetScreenLocateVectorList()
    {
        string serializedData = PlayerPrefs.GetString("ScreenLocateVectorList", "");
        Debug.Log("GetScreenLocateVectorList:" + serializedData);
        if (!string.IsNullOrWhiteSpace(serializedData))
        {
            quadUnityVectorList.Clear();
            quadUnityVectorList = serializedData.Split(';').Select(s =>
            {
                var parts = s.Split(',');
                return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
            }).ToList();
            return true;
        }
        return false;
    }

    public void SetSinglePoint(bool value)
    {
        infraredLocate?.SetSinglePoint(value);
    }

    public bool IsSinglePoint()
    {
        return infraredLocate?.IsSinglePoint()??true;
    }

    public Vector2 AdjustPointsOffset(Vector2 inputPoint,string type = "CameraLocation")
    {
        return infraredLocate.GetCenterOffset(inputPoint,type);
        
    }

    public void ResetPointsOffest()
    {
        infraredLocate.ResetCenterOffset();
    }
    public Vector2 SetPointsOffset(Vector2 inputPointOffset,string type = "CameraLocation")
    {
        if(type == "CameraLocation")
        {
            OldCameraLocationOffset = CameraLocationOffset = inputPointOffset;
            return CameraLocationOffset;
        }
        else
        {
            OldUVOffset = UVOffset = inputPointOffset;
            return UVOffset;
        }
    }

    public void RevokePointsOffest()
    {
        CameraLocationOffset = OldCameraLocationOffset;
        UVOffset = OldUVOffset;
    }
    public Vector2 GetOffsetCameraLocation(Vector2 cameraLocatoin) {
        return cameraLocatoin - CameraLocationOffset;
    }

    public Vector2[] SetPointsOffsets(PlayerType playerType, Vector2 inputPointOffset, string type = "CameraLocation")
    {
        int index = 0;
        if(playerType == PlayerType.FirstPlayer)
        {
            index = 0;
        }
        else
        {
            index = 1;
        }
        if (type == "CameraLocation")
        {
            OldCameraLocationOffsets[index] = CameraLocationOffsets[index] = inputPointOffset;
            return CameraLocationOffsets;
        }
        else
        {
            OldUVOffsets[index] = UVOffsets[index] = inputPointOffset;
            return UVOffsets;
        }
    }

    public void RevokePointsOffests()
    {
        CameraLocationOffsets = OldCameraLocationOffsets;
        UVOffsets = OldUVOffsets;
    }
    public void ResetPointsOffests()
    {
        SetPointsOffsets(PlayerType.FirstPlayer, Vector2.zero, "CameraLocation");
        SetPointsOffsets(PlayerType.SecondPlayer, Vector2.zero, "CameraLocation");
        SetPointsOffsets(PlayerType.FirstPlayer, Vector2.zero, "ScreenUV");
        SetPointsOffsets(PlayerType.SecondPlayer, Vector2.zero, "ScreenUV");
    }

    public Vector2 AdjustPointsOffset(Vector2 inputPoint,string type = "CameraLocation",bool isLeftScreen = true)
    {
        if(type == "CameraLocation")
        {
            Vector2 screenCenter = screenIdentification.Screen.TransformToCamera(new Vector2(isLeftScreen ? 0.25f : 0.75f, 0.5f) * screenIdentification.Screen.UVSize);
            return inputPoint - screenCenter;
        }
        else
        {
            Vector2 screenCenter = new Vector2(isLeftScreen ? 0.25f : 0.75f, 0.5f); // 左右屏幕的中心
            return inputPoint - screenCenter;
        }

    }


    #endregion

    #region private

    void ToMode(Mode mode)
    {
        if (this.mode == mode)
        { return; }
        if (mode == Mode.ScreenMap)
        {
            if (!screenIdentification.Screen.Active)
            {
                Info.text = "先定位屏幕";
                return;
            }
            Info.text = "按ESC退出";
            SetScreen(UnityEngine.Color.black);
            this.mode = Mode.ScreenMap;
        }
        else if (mode == Mode.InfraredLocate)
        {
            Info.text = screenIdentification.Screen.Active ? "已定位屏幕" : "定位屏幕失败";
            SetScreen();

            foreach (var t in CrosshairInScreen)
            {
                t.gameObject.SetActive(false); 
            }
            FullScreenImage.gameObject.SetActive(false);
            ScreenPixelCheaker?.HideImage();
            this.mode = Mode.InfraredLocate;
        }
        else if (mode == Mode.ScreenLocateManual)
        {
            Info.text = "左键单击屏幕 左下角";
            FullScreenImage.gameObject.SetActive(true);
            ScreenPixelCheaker?.ShowImage();
            CreateUVCTexture2DIfNeeded();
            DebugTexture(7, CALRAREX.Unity.Extension.calrarexAutoLight(mUVCTexture2D, brightness));

            this.mode = Mode.ScreenLocateManual;
        }
    }




    /// <summary>
    /// Copy the src Texture to a dst Texture2D.
    /// </summary>
    /// <param name="texture"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    Texture2D TextureToTexture2D(Texture texture, int width = 0, int height = 0)
    {
        if (width == 0)
        {
            width = texture.width;
        }
        if (height == 0)
        {
            height = texture.height;
        }
        Texture2D dst = new Texture2D(width, height, TextureFormat.ARGB32, false, true);
        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture mRenderTexture = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        Graphics.Blit(texture, mRenderTexture);


        RenderTexture.active = mRenderTexture;
        dst.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        dst.Apply();

        RenderTexture.active = currentActiveRT;
        RenderTexture.ReleaseTemporary(mRenderTexture);

        return dst;

    }

    void CreateUVCTexture2DIfNeeded()
    {
        if (mUVCTexture2D != null)
        {
            Destroy(mUVCTexture2D);
        }
        mUVCTexture2D = TextureToTexture2D(mUVCTexture, 0, 0);
    }

    void CreateUVCTexture2DIfNeeded(int width = 0, int height = 0)
    {
        if (mUVCTexture2D != null)
        {
            Destroy(mUVCTexture2D);
        }
        mUVCTexture2D = TextureToTexture2D(mUVCTexture, width, height);
    }

    void Press()
    {
        Debug.Log("进入手动定位");
        BtnScreenLocateManual();
        resetTime();
    }

    public void OnDoubleClick()
    {
        if (m_firstTime != default(DateTime) && (DateTime.Now - m_firstTime).TotalMilliseconds >= 400)
        {
            resetTime();
        }

        if (m_firstTime == default(DateTime))
        {
            m_firstTime = DateTime.Now;
        }
        else
        {
            m_secondTime = DateTime.Now;
        }

        if (m_firstTime != default(DateTime) && m_secondTime != default(DateTime))
        {
            if ((m_secondTime - m_firstTime).TotalMilliseconds < 400)
            {
                Press();
            }
            else
            {
                resetTime();
            }
        }
    }

    private void resetTime()
    {
        m_firstTime = default(DateTime);
        m_secondTime = default(DateTime);
    }



    void InvalidateTimings()
    {
        m_ValidHistoryFrames = 0;
        m_AverageTime = m_MedianTime =
        m_MinTime = m_MaxTime = float.NaN;
    }

    void UpdateInputs()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            InvalidateTimings();
        }
    }

    #endregion
}
