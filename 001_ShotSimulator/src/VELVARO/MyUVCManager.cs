/*
 * Drives a camera through the attached UVCInterface from an immediate-mode debug GUI and shows its
 * frames in a RawImage. Awake defers camera initialisation at width x height until the permission
 * callback fires. Update keeps the RawImage pointed at the interface's current texture. OnGUI
 * draws the open, close, control-list, reset and flip buttons. While a preview runs, it also lists
 * the supported resolutions and shows brightness and contrast sliders, and it sends resolution
 * clicks and slider changes back to the interface.
 */
using UnityEngine;
using UnityEngine.UI;
namespace VELVARO
{
    /// <summary>
    /// Awake fetches this required UVCInterface from the same object.
    /// </summary>
    [RequireComponent(typeof(UVCInterface))]
    public class MyUVCManager : MonoBehaviour
    {
        public CameraFormat mCameraFormat;
        public RawImage rawImage;
        protected UVCInterface _interface;
        private string[] resolutions;
        /// <summary>
        /// Set once the supported resolutions have been requested, so the query runs at most once,
        /// even when it returns null.
        /// </summary>
        private bool isGetResolutions;

        public float sliderValue;

        private int selectedIndex;
        /// <summary>
        /// Starts at 0, so the first GUI pass whose brightness differs from 0 sends that value to
        /// the camera.
        /// </summary>
        private int brightnessValue;// 新增成员变量来跟踪当前选中的 亮度索引
        private int contrastValue;// 新增成员变量来跟踪当前选中的 对比度 索引
        /// <summary>
        /// Requested capture size, used by InitCamera in the permission callback and overwritten
        /// whenever a resolution button is clicked.
        /// </summary>
        public int width = 1280;
        public int height = 720;

        void Awake()
        {
            _interface = GetComponent<UVCInterface>();

            // Initialisation waits for the permission callback and uses width and height as they
            // stand when the callback fires.
            _interface.systemCameraPermissionHandle += () =>
            {
                 
                _interface.InitCamera(width, height);
            };
        }

        void Start()
        {
            sliderValue = 5;
        }

        void Update()
        {
            // Comparing native pointers catches the interface swapping in a new texture object.
            // The image is then repointed, and it is set to null when no camera texture exists.
            if (rawImage != null && (rawImage.texture == null || _interface.CameraTexture == null
                || rawImage.texture.GetNativeTexturePtr() != _interface.CameraTexture.GetNativeTexturePtr()))
            {
                //重新赋值，可能相机重新初始化
                rawImage.texture = _interface.CameraTexture;
            }
           
         }

        void OnGUI()
        {
            // Buttons form a grid: column c sits at x = 10 + 210c and row r at y = 10 + 90r. For
            // example, the flip buttons in column 3 start at x = 640.
            int buttonWidth = 200;
            int buttonHeight = 80;
            int buttonMargin = 10;
            int xStart = 10;
            int yStart = 10;
            if (GUI.Button(new Rect(xStart + (buttonWidth + buttonMargin) * 0, yStart + (buttonHeight + buttonMargin) * 0 , buttonWidth, buttonHeight), "OpenCamera"))
            {
                _interface.OpenCamera();
            }

            if (GUI.Button(new Rect(xStart + (buttonWidth + buttonMargin) * 1, yStart + (buttonHeight + buttonMargin) * 0 , buttonWidth, buttonHeight), "CloseCamera"))
            {
                _interface.CloseCamera();
            }

            if (GUI.Button(new Rect(xStart + (buttonWidth + buttonMargin) * 2, yStart + (buttonHeight + buttonMargin) * 0, buttonWidth, buttonHeight), "GetUvcCtrlList"))
            {
                _interface.GetUvcCtrlList();
            }//重置参数

            // Placed in the second row of column 2, directly under the GetUvcCtrlList button.
            if (GUI.Button(new Rect(xStart + (buttonWidth + buttonMargin) * 2, yStart + (buttonHeight + buttonMargin) * 1, buttonWidth, buttonHeight), "重置参数"))
            {
                _interface.resetControlParams();
            }


            if (GUI.Button(new Rect(xStart + (buttonWidth + buttonMargin) * 3, yStart + (buttonHeight + buttonMargin) * 0, buttonWidth, buttonHeight), "水平翻转(H)"))
            {
                _interface.FlipHorizontally();
            }
            if (GUI.Button(new Rect(xStart + (buttonWidth + buttonMargin) * 3, yStart + (buttonHeight + buttonMargin) * 1, buttonWidth, buttonHeight), "垂直翻转(V)"))
            {
                _interface.FlipVertically();
            }
            // Resolution and control widgets are drawn only while the interface reports an active
            // preview.
            if (_interface.GetIsPreviewing())
            {
                // The resolution list starts on the second row of column 0, with each button 410
                // wide across two columns and stacked 90 apart.
                int resolutionsYStart = yStart + (buttonHeight + buttonMargin) * 1;//第二行
                if (resolutions == null && !isGetResolutions)
                {
                    isGetResolutions = true ;
                    resolutions = _interface.GetSupportedResolutions();
                }
                if (resolutions!= null)
                {

                    for (int i = 0; i < resolutions.Length; i++)
                    {

                        string res = resolutions[i];
                        if (GUI.Button(
                            new Rect(xStart, resolutionsYStart, buttonWidth * 2 + buttonMargin, buttonHeight),
                            res))
                        {
                            // Labels must read WIDTHxHEIGHT. "1920x1080" gives width 1920 and
                            // height 1080, while a label without a number on each side of the x
                            // makes the index or int.Parse throw.
                            string[] parts = res.ToString().Split('x');
                            width = int.Parse(parts[0]);
                            height = int.Parse(parts[1]);
                            _interface.ChangeCameraInfo(width, height);
                        }

                        resolutionsYStart += buttonHeight + buttonMargin;
                    }
                }
                // The control panel starts to the right of column 3, at 10 + 210 * 4 + 50 = 900.
                float resolutionsXStart = xStart + (buttonWidth + buttonMargin) * 4 + 50;
                UVCCtrl[] controls = _interface.UVCCtrls;
                // Until the interface has a control list, only a placeholder label is drawn, and
                // the rest of this GUI pass is skipped.
                if (controls == null)
                {
                    GUI.Label(new Rect(resolutionsXStart, yStart, 200, 30), "No data available.");
                    return;
                }

                // Panel rows start at y = 50, apart from the button grid. Every control gets a
                // name label, but only brightness and contrast get a slider.
                float ctrlsYStart = 50;
                foreach (var control in controls)
                {
                    GUI.Label(new Rect(resolutionsXStart, ctrlsYStart, 200, 30), "Name: " + control.name);
                    ctrlsYStart += controlHeight + verticalSpacing;

                    if (control.name.Equals("PU_BRIGHTNESS", System.StringComparison.OrdinalIgnoreCase))
                    {
                        GUI.Label(new Rect(resolutionsXStart, ctrlsYStart, 200, 30), "Brightness");
                        ctrlsYStart += controlHeight + verticalSpacing;
                        // The slider returns a float between limit[0] and limit[1], so limit needs
                        // at least two entries. The float is truncated to int and written back
                        // into the control, so the next pass draws from it.
                        control.value = (int)GUI.HorizontalSlider(
                            new Rect(resolutionsXStart, ctrlsYStart, sliderWidth, sliderHeight),
                            control.value,
                            control.limit[0],
                            control.limit[1]);
                        ctrlsYStart += sliderHeight + verticalSpacing;
                        // The camera is written only when the slider value differs from the last
                        // value sent, not on every GUI pass.
                        if (brightnessValue != control.value)
                        {
                            brightnessValue = control.value;
                            SetBrightness(control.value);
                        }
                        ctrlsYStart += controlHeight + verticalSpacing;


                    }
                    else if (control.name.Equals("PU_CONTRAST", System.StringComparison.OrdinalIgnoreCase))
                    {
                        GUI.Label(new Rect(resolutionsXStart, ctrlsYStart, 200, 30), "Contrast");
                        ctrlsYStart += controlHeight + verticalSpacing;
                        control.value = (int)GUI.HorizontalSlider(
                            new Rect(resolutionsXStart, ctrlsYStart, sliderWidth, sliderHeight),
                            control.value,
                            control.limit[0],
                            control.limit[1]);
                        ctrlsYStart += sliderHeight + verticalSpacing;
                        if (contrastValue != control.value)
                        {
                            contrastValue = control.value;
                            SetContrast(control.value);
                        }
                        ctrlsYStart += controlHeight + verticalSpacing;
                    }
                }

            }
        }

        private int sliderStartPos = 100;
        /// <summary>
        /// Control-panel sizes: each label row advances 30 + 10 = 40, and each slider row advances
        /// 20 + 10 = 30.
        /// </summary>
        private int sliderWidth = 200;
        private int sliderHeight = 20;
        private int controlHeight = 30;
        private int verticalSpacing = 10;
        //底层设置亮度
        public void SetBrightness(int value)
        {
            // Forwards straight to the interface; OnGUI calls it only when the brightness slider
            // changes.
            _interface.SetBrightness(value);
        }

        //底层设置对比度
        public void SetContrast(int value)
        {
            // Forwards straight to the interface; OnGUI calls it only when the contrast slider
            // changes.
            _interface.SetContrast(value);
        }
    }
}
