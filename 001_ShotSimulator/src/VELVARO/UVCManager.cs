/*
 * Wraps UVCInterface in a component and a CameraInfo object that records the preview texture, its
 * size, the supported resolutions and the camera controls. Awake hooks the permission callback to
 * initUVCManagerCamera, which registers a texture callback and then initialises the camera at the
 * default size. On the first texture callback, controls and resolutions are loaded and
 * startUVCManager receives the CameraInfo. Later callbacks only raise updateUVCManager with
 * whether the size changed. Stopping the preview clears the size, texture and active flag, so
 * CameraInfo reports no preview until another texture arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VELVARO
{
    /// <summary>
    /// 为了方便新旧项目兼容处理，增加相应的API
    /// </summary>
    public class UVCManager : MonoBehaviour
    {
        private const string TAG = "UVCManager#";

        public CameraMirror DefaultMirror;
        protected UVCInterface _interface;
        public int DefaultWidth = 1280;
        public int DefaultHeight = 720;
        /// <summary>
        /// Created lazily by GetCamera and shared by the texture callback and onStopPreview, so
        /// both act on the same instance.
        /// </summary>
        private CameraInfo cameraInfo;
        /// <summary>
        /// Raised once, on the first texture callback, after controls and resolutions have been
        /// loaded.
        /// </summary>
        [HideInInspector] public UnityEvent<CameraInfo> startUVCManager;
        /// <summary>
        /// Raised on each later texture callback, with true when the new texture size differs from
        /// the stored one.
        /// </summary>
        [HideInInspector] public UnityEvent<bool> updateUVCManager;
        /// <summary>
        /// Separates the first texture callback from later ones. It is never reset, so a stop and
        /// restart raises updateUVCManager, not startUVCManager.
        /// </summary>
        private bool bInit = false;

        public class CameraInfo
        {
            internal UVCInterface uvcInterface;
            internal Texture previewTexture;
            internal int frameType;
            /// <summary>
            /// Nonzero while a preview is active. The texture callback and the texture constructor
            /// set it to 1, and onStopPreview sets it to 0.
            /// </summary>
            internal volatile int activeId;

            private  int currentWidth;
            private int currentHeight;

            Vector2 CalibrationResolution = new Vector2(1280, 720);
            Vector2 HighResolution = new Vector2(320, 240);
            Vector2 LowResolution = new Vector2(160, 120);
            Dictionary<string, UVCCtrlInfo> ctrlInfos = new Dictionary<string, UVCCtrlInfo>();
            Dictionary<string,Vector2> resolutionInfos = new Dictionary<string, Vector2>(); 

            /// <summary>
            /// Builds the info straight from a texture and leaves uvcInterface null. SetCameraSize
            /// tolerates that through ?., but the resolution and control update methods call the
            /// interface directly.
            /// </summary>
            internal CameraInfo(Texture texture)
            {
                activeId = 1;
                previewTexture = texture;
                SetSize(texture.width,texture.height);
            }

            /// <summary>
            /// Starts at size 0x0 with no texture and activeId 0, so IsPreviewing stays false until
            /// the texture callback fills these in.
            /// </summary>
            internal CameraInfo(UVCInterface _uvcInterface)
            {
                uvcInterface = _uvcInterface;
            }

            /// <summary>
            /// 判断当前预览是否有效
            /// </summary>
            public bool IsPreviewing => activeId != 0 && previewTexture != null;

            /// <summary>
            /// 当前相机大小
            /// </summary>
            public int CurrentWidth => currentWidth;
            public int CurrentHeight => currentHeight;
            public Vector2 Size => new Vector2(currentWidth, currentHeight);

            /// <summary>
            /// 将数组下标转换为XY坐标
            /// </summary>
            /// <param name="i">数组下标</param>
            /// <returns>对应的XY坐标</returns>
            public Vector2Int IndexToCoord(int i)
            {
                // Row-major layout: at width 1280, index 2565 gives y = 2 and x = 5. A width of 0,
                // as after onStopPreview, makes this divide by zero.
                var y = i / currentWidth;
                return new Vector2Int(i % currentWidth, y);
            }

            /// <summary>
            /// 将XY坐标转换为数组下标
            /// </summary>
            /// <param name="x">x坐标</param>
            /// <param name="y">y坐标</param>
            /// <returns>数组下标</returns>
            public int CoordToIndex(int x, int y)
            {
                // Inverse of IndexToCoord: (5, 2) at width 1280 gives 2 * 1280 + 5 = 2565. Neither
                // x nor y is range-checked.
                return y * currentWidth + x;
            }

            internal bool SetSize(int width, int height)
            {
                bool bChangeSize = false;
                // The size is stored only when it differs. The returned flag is what the texture
                // callback passes on to updateUVCManager.
                if (width != currentWidth || height != currentHeight)
                {
                    bChangeSize = true;
                    currentWidth = width;
                    currentHeight = height;
                }
                Debug.Log($"CameraInfo设置SetSize,大小变化：{bChangeSize},Size：[{width},{height}]");
                return bChangeSize;
            }

            public Vector2 CurrentCalibrationResolution => CalibrationResolution;
            public Vector2 CurrentHighResolution => HighResolution;
            public Vector2 CurrentLowResolution => LowResolution;


            /// <summary>
            /// 主要给调式工具程序使用，为了便于调式程序兼容多种不同分辨率的初始化
            /// </summary>
            /// <param name="width">目标宽度</param>
            /// <param name="height">目标高度</param>
            /// <returns>目标大小是否与当前大小不同</returns>
            internal bool SetCameraSize(int width, int height)
            {
                // This only asks the interface for a new size. currentWidth and currentHeight
                // change only later, through SetSize.
                bool bChangeSize = false;
                if (width != currentWidth || height != currentHeight)
                {
                    bChangeSize = true;
                    uvcInterface?.ChangeCameraInfo(width, height);
                }
                return bChangeSize;
            }



            public void UpdateResolution()
            {
                // Rebuilds the map from each "WxH" string to its size, so "640x480" maps to (640,
                // 480). A repeated string makes Add throw, and a malformed one makes the index or
                // int.Parse throw.
                string[] strRes = uvcInterface.GetSupportedResolutions();
                resolutionInfos.Clear();
                for (int index = 0; index < strRes.Length; index++)
                {
                    string res = strRes[index];
                    string[] resVec2 = res.Split('x');
                    resolutionInfos.Add(res, new Vector2(int.Parse(resVec2[0]),int.Parse(resVec2[1])));
                }
            }

            public List<string> GetResolutionsStrs()
            {
                return new List<string>(resolutionInfos.Keys);
            }

            public List<Vector2> GetResolutionsVec2s()
            {
                return new List<Vector2>(resolutionInfos.Values);
            }

            public bool ContainsResulutionKey(string type)
            {
                return resolutionInfos.ContainsKey(type);
            }

            public void UpdateCtrls()
            {
                // Asks the interface for its control list before reading UVCCtrls, then replaces
                // every stored entry.
                uvcInterface.GetUvcCtrlList();
                ctrlInfos.Clear();
                foreach (var control in uvcInterface.UVCCtrls)
                {
                    if (control.name == "PU_BRIGHTNESS")
                    {
                        UnityEngine.Debug.Log($"name:{control.name}, limit: {string.Join(", ", control.limit)}, value: {control.value}, 转插件值后: {(float)control.value / 1000.0f}");
                    }
                    else if (control.name == "PU_CONTRAST")
                    {
                        UnityEngine.Debug.Log($"name:{control.name}, limit: {string.Join(", ", control.limit)}, value: {control.value}, 转插件值后: {(float)control.value / 100.0f}");
                    }

                    // limit is read as min, max, default, and any missing entry becomes 0. A
                    // repeated control name makes Add throw.
                    ctrlInfos.Add(control.name,new UVCCtrlInfo()
                    {
                        name=control.name,
                        current= control.value,
                        min= control.limit != null && control.limit.Length > 0 ? control.limit[0] : 0,
                        max= control.limit != null && control.limit.Length > 1 ? control.limit[1] : 0,
                        def= control.limit != null && control.limit.Length > 2 ? control.limit[2] : 0
                    });
                }
            }

            public List<string> GetCtrls()
            {
                return new List<string>(ctrlInfos.Keys);
            }

            public UVCCtrlInfo GetInfo(string type)
            {
                if (ctrlInfos.ContainsKey(type))
                {
                    return ctrlInfos.GetValueOrDefault(type);
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"不支持的控制类型{type:X}");
                }
            }

            public bool ContainsKey(string type)
            {
                return ctrlInfos.ContainsKey(type);
            }

            /// <summary>
            /// 获取控制选项的值
            /// </summary>
            /// <param name="type">控制类型名称</param>
            /// <returns>控制选项的当前值</returns>
            public int GetValue(string type)
            {
                if (ctrlInfos.ContainsKey(type))
                {
                    UVCCtrlInfo info = ctrlInfos.GetValueOrDefault(type);
                    // An entry without a name counts as a failed read and throws instead of
                    // returning a value.
                    if (info.name != null)
                    {
                        return info.current;
                    }
                    else
                    {
                        throw new Exception($"获取控制值失败,type={type},err={info}");
                    }
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException($"不支持的控制类型{type:X}");
                }
            }
            /// <summary>
            /// 设置控制选项的值
            /// </summary>
            /// <param name="type">控制类型名称</param>
            /// <param name="value">要设置的值</param>
            /// <returns>操作后的值,如果返回0,表示失败</returns>
            public int SetValue(string type, int value)
            {
                if (ctrlInfos.ContainsKey(type))
                {
                    // A result of 0 from the interface means success; any other result is logged
                    // and leads to a return of 0.
                    int result = uvcInterface.SetCtrlValue(type, value);
                    if (result == 0)
                    {
                        // After success, the control list is reloaded and the requested value is
                        // then written into the entry and stored back, so current holds what was
                        // set whatever the reload read.
                        UpdateCtrls();
                        UVCCtrlInfo info = ctrlInfos.GetValueOrDefault(type);
                        info.current = value;
                        ctrlInfos[type]= info;
                        return value;
                    }
                    else
                    {
                        UnityEngine.Debug.LogError($"设置控制值失败,type={type},err={result}");
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError($"不支持的控制类型{type:X}");
                }
                // An unknown type and a rejected write both end here and return 0.
                return 0;
            }

            public override string ToString()
            {
                return $"{base.ToString()}({currentWidth}x{currentHeight},activeId={activeId},IsPreviewing={IsPreviewing})";
            }
        }
        void Awake()
        {
            _interface = GetComponent<UVCInterface>();
            // Without a UVCInterface, the component logs an error and stops, so no permission hook
            // is added and the camera is never initialised.
            if (_interface == null)
            {
                UnityEngine.Debug.LogError("Unsupported platform!");
                return;
            }
            _interface.systemCameraPermissionHandle += () =>
            {
                initUVCManagerCamera();
            };
        }

        void Start()
        {
        }

        public void initUVCManagerCamera()
        {
            // 相机纹理更新时回调
            _interface.cameraTextureHandle += () =>
            {
                // Runs each time the interface reports a camera texture. It returns early when the
                // texture or the CameraInfo is missing.
                UnityEngine.Debug.Log("cameraTextureHandle");
                // 首先检查CameraTexture是否为null
                if (_interface.CameraTexture == null)
                {
                    Debug.LogError("[Error] CameraTexture is NULL!");
                    return;
                }

                // 检查GetCamera()是否返回了有效的CameraInfo对象
                CameraInfo cameraInfo = GetCamera();
                if (cameraInfo == null)
                {
                    Debug.LogError("[Error] GetCamera() returned NULL!");
                    return;
                }

                // The size is compared before the texture is stored. After onStopPreview has set
                // 0x0, a 1280x720 texture returns true here.
                bool bSizeChange = cameraInfo.SetSize(_interface.CameraTexture.width, _interface.CameraTexture.height);

                // CameraTexture is ready, update reference texture      
                cameraInfo.previewTexture = _interface.CameraTexture;
                // Marks the preview active again after a stop, so IsPreviewing turns true now that
                // the texture is set.
                cameraInfo.activeId = 1;
                if (bInit)
                {
                    updateUVCManager?.Invoke(bSizeChange);
                }
                else
                {
                    // Controls and resolutions are loaded before listeners receive the CameraInfo,
                    // so start handlers can query them at once.
                    cameraInfo.UpdateCtrls();
                    cameraInfo.UpdateResolution();
                    startUVCManager?.Invoke(cameraInfo);
                }

                bInit = true;
            };

            // The overload that takes a mirror is used only when DefaultMirror is something other
            // than NONE.
            if (DefaultMirror == CameraMirror.NONE)
            {
                _interface.InitCamera(DefaultWidth, DefaultHeight);
            }
            else
            {
                _interface.InitCamera(DefaultWidth, DefaultHeight, DefaultMirror);
            }
        }






        public void onStartPreview()
        {
            // Only opens the camera. CameraInfo is updated by the texture callback, not here.
            _interface.OpenCamera();
        }
        public void onStopPreview()
        {
            _interface.CloseCamera();
            CameraInfo cameraInfo = GetCamera();
            // Resetting to 0x0 with no texture and activeId 0 makes IsPreviewing false, and the
            // next texture is then reported as a size change.
            cameraInfo.SetSize(0, 0);
            cameraInfo.previewTexture = null;
            cameraInfo.activeId = 0;
        }

        CameraInfo GetCamera()
        {
            if (cameraInfo == null)
            {
                // Bound to the interface, so the update and SetValue calls on this instance reach
                // the camera.
                cameraInfo = new CameraInfo(_interface);
            }
            return cameraInfo;
        }


        /// <summary>
        /// 设置摄像头的水平翻转
        /// </summary>
        public void FlipHorizontally()
        {
            // Each flip method forwards unchanged to the interface and leaves CameraInfo as it is.
            _interface.FlipHorizontally();
        }

        /// <summary>
        /// 设置摄像头的垂直翻转
        /// </summary>
        public void FlipVertically()
        {
            _interface.FlipVertically();
        }

        /// <summary>
        /// 设置摄像头的翻转方向（水平和垂直都翻转）
        /// </summary>
        public void DoubleFlip()
        {
            _interface.DoubleFlip();
        }

        /// <summary>
        /// 设置摄像头为默认翻转方向
        /// </summary>
        public void FlipDefault()
        {
            _interface.FlipDefault();
        }
    }
}
