/*
 * Builds a camera-settings panel for a UVC camera, plus a resolution dropdown. When UVCIsReady is
 * called, initSlider walks two parallel arrays of display names and control keys. For each key
 * that cameraInfo supports, it instantiates a toggle for auto-exposure or a slider for any other
 * control under spawnPoint, and writes changes back through cameraInfo.SetValue. The auto-exposure
 * toggle and the exposure-time slider are linked through bAutoAE and CTRLAEABSSlider. The class
 * also checks and requests Android camera permission and can open the app's system settings page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VELVARO;
using Unity.Collections;
using UnityEngine.Events;
using UnityEngine.Android;


public class UITest : MonoBehaviour
{
    public GameObject togglePrefab;
    public GameObject sliderPrefab;
    public GameObject spawnPoint;

    public UVCManager mUVCManager;
    public UVCManager.CameraInfo cameraInfo;

    /// <summary>
    /// Parallel to sliderStrArray: entry i is the label for control key i, so both arrays must keep
    /// the same order and length.
    /// </summary>
    private string[] sliderNameArray = { "自动曝光模式", "曝光时间(绝对)", "亮度", "对比度", "色调", "饱和度", "锐度", "伽玛", "白平衡温度", "背光补偿", "增益" };
    private string[] sliderStrArray = { "CTRL_AE",  "CTRL_AE_ABS", "PU_BRIGHTNESS", "PU_CONTRAST", "PU_HUE", "PU_SATURATION", "PU_SHARPNESS",  "PU_GAMMA", "PU_WB_TEMP", "PU_BACKLIGHT", "PU_GAIN" };

    /// <summary>
    /// 初始化控件，滑动条、开关
    /// </summary>
    public void initSlider()
    {
        for (int i = 0; i < sliderStrArray.Length; ++i)
        {
            var typeStr = sliderStrArray[i];

            if (cameraInfo.ContainsKey(typeStr))
            {
                // Auto-exposure gets a toggle instead of a slider. Its key is first in the arrays,
                // so bAutoAE is set before the exposure-time slider reads it below.
                if (typeStr == "CTRL_AE")
                {
                    //开关显示自动曝光
                    GameObject toggleGo = Instantiate(togglePrefab, spawnPoint.transform);
                    toggleGo.SetActive(true);
                    toggleGo.transform.Find("Label").GetComponent<Text>().text = sliderNameArray[i];

                    var toggle = toggleGo.GetComponent<Toggle>();

                    var cameraCtrlInfo = cameraInfo.GetInfo(typeStr);
                    // A default of 8 is treated as automatic exposure; the toggle writes 8 when
                    // switched on and 1 when switched off.
                    bAutoAE = (cameraCtrlInfo.def == 8);

                    toggle.onValueChanged.AddListener((bool bValue) =>
                    {
                        if (typeStr == "CTRL_AE")
                        {
                            bAutoAE = bValue;

                            // CTRLAEABSSlider stays null until the exposure-time slider has been
                            // built, hence the check.
                            if (CTRLAEABSSlider)
                                CTRLAEABSSlider.interactable = !bAutoAE;
                            int value = (bValue) ? 8 : 1;
                            cameraInfo.SetValue(typeStr, value);
                        }
                        
                    });
                }
                else
                {
                    GameObject go = Instantiate(sliderPrefab, spawnPoint.transform);
                    go.SetActive(true);

                    Slider slider = go.GetComponent<Slider>();

                    if (typeStr == "CTRL_AE_ABS")
                    {
                        //保存曝光时间控件
                        CTRLAEABSSlider = slider;
                        // Manual exposure time can only be edited while auto-exposure is off.
                        slider.interactable = !bAutoAE;
                    }

                    // The slider prefab must have children named "text" and "title" with Text
                    // components, just as the toggle prefab needs "Label".
                    Text textObj = go.transform.Find("text").GetComponent<Text>();
                    Text titleObj = go.transform.Find("title").GetComponent<Text>();
                    titleObj.text = sliderNameArray[i];

                    if (slider != null)
                    {
                        var cameraCtrlInfo = cameraInfo.GetInfo(typeStr);

                        // The range and starting value come from the minimum, maximum and default
                        // the camera reports for this control.
                        slider.minValue = cameraCtrlInfo.min;
                        slider.maxValue = cameraCtrlInfo.max;

                        slider.wholeNumbers = true;
                        slider.value = cameraCtrlInfo.def;
                        textObj.text = cameraCtrlInfo.def.ToString();

                        // typeStr and textObj are declared inside the loop, so each listener
                        // captures its own control key and label.
                        slider.onValueChanged.AddListener(delegate (float newValue)
                        {
                            // wholeNumbers already rounds the value; FloorToInt turns the float
                            // into an int for the label and SetValue.
                            int v = Mathf.FloorToInt(newValue);
                            textObj.text = v.ToString();
                            cameraInfo.SetValue(typeStr, v);
                        });
                    }
                }
            }
        }
    }

    public void getDevices()
    {
    }

    [SerializeField] private Dropdown _dropdownResolution;

    private void Awake()
    {
        _dropdownResolution.onValueChanged.AddListener((int v) =>
        {
            SetResolution(v);
        });
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// 自动曝光模式
    /// </summary>
    private bool bAutoAE = false;
    private Slider CTRLAEABSSlider;

    public bool PreferH264 = false;

    const int FRAME_TYPE_MJPEG = 7;
    const int FRAME_TYPE_H264 = 20;

    private void SetResolution(int optionIndex)
    {
        // Syncs the dropdown display without raising onValueChanged again, which would call this
        // method recursively.
        _dropdownResolution.SetValueWithoutNotify(optionIndex);

        // Each option index maps to a fixed size; for example, index 2 gives 640x480. Indices
        // outside 0 to 4 do nothing.
        switch (optionIndex)
        {
            case 0: 
                Resize(1280, 960);
                return;
            case 1:
                Resize(1280,720);
                return;
            case 2:
                Resize(640, 480);
                return;
            case 3: 
                Resize(640, 360);
                return;
            case 4:
                Resize(320, 240);
                return;
        }
    }

    void Resize(int width, int height)
    {
        // Nothing happens until cameraInfo has been assigned.
        if (cameraInfo == null)
        {
            return;
        }

        int[] frameTypeArr;
        // Frame types are ordered by preference: H.264 (20) comes first when PreferH264 is set,
        // otherwise MJPEG (7). The loop logs each type with the requested size.
        if (PreferH264)
            frameTypeArr = new int[] {FRAME_TYPE_H264, FRAME_TYPE_MJPEG};
        else
            frameTypeArr = new int[] {FRAME_TYPE_MJPEG, FRAME_TYPE_H264};
        
        foreach (var frameType in frameTypeArr)
        {
            Debug.Log("Resize frameType:"+frameType+" = "+width+" : "+height);
        }
    }

    /// <summary>
    /// Entry point once the UVC camera is running; the texture argument is not read here.
    /// </summary>
    public void UVCIsReady(Texture texture)
    {
        getDevices();   //获取相机列表
        initSlider();   //初始化滑动条
    }
    
    /// <summary>
    /// 请求获取摄像头相机权限
    /// </summary>
    public void permission()
    {
        // Android runtime permission. RequestUserPermission shows the system dialog and returns
        // without waiting for the user's answer.
        bool bCamera = Permission.HasUserAuthorizedPermission(Permission.Camera);
        Debug.Log("bCamera:" + bCamera);

        if (!bCamera)
        {
            Permission.RequestUserPermission(Permission.Camera);
        }
    }

    /// <summary>
    /// 直接打开系统权限界面
    /// </summary>
    public void OpenAppSettings()
    {
        // Android only: builds an Intent for this app's details settings page and starts it from
        // the current Unity activity.
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");                                  //定义Unity引擎
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");                         //定义当前活动Activity
        var intent = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS"); //新建Intent
        // Builds the Uri "package:<this app's package name>" with Uri.fromParts.
        var uri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("fromParts", "package", currentActivity.Call<string>("getPackageName"), null); //获取uri
        intent.Call<AndroidJavaObject>("setData", uri); //设置数据
        currentActivity.Call("startActivity", intent); //打开界面
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
