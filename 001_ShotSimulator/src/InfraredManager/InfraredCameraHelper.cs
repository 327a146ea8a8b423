/*
 * Lazily created singleton that owns the infrared camera object. Create or CreateToPc loads a
 * camera prefab from Resources, keeps it alive across scene loads and caches its ScreenLocate and
 * UVCManager components. It also gives ScreenLocate a reference back to this helper. The camera
 * and locating methods forward to those cached components, so one of the create methods must run
 * first. The Invoke methods raise the public delegates inside try/catch. Dispose destroys the
 * camera object and releases the singleton, so the next GetInstance builds a new helper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace InfraredManager
{
    public class InfraredCameraHelper
    {
        private static InfraredCameraHelper _Instance;
        private GameObject _managerObject;
        private ScreenLocate _screenLocate;
        private VELVARO.UVCManager _uvcManager;

        public static List<RawImage> InfraredCameraHelperRawImageList = new List<RawImage>();

        public delegate void OnScreenLocateIsReadyEvent();
        /// <summary>
        /// These are public delegate fields, not events; assigning with = replaces every handler
        /// already added, so += is the way to keep other subscribers.
        /// </summary>
        public OnScreenLocateIsReadyEvent OnScreenLocateIsReady;

        public delegate void OnUVCIsReadyEvent(VELVARO.UVCManager.CameraInfo camera);
        public OnUVCIsReadyEvent OnUVCIsReady;

        public delegate void OnUVCIsUpdateEvent();
        public OnUVCIsUpdateEvent OnUVCIsUpdate;

        public delegate void OnUVCPosUpdateEvent(List<Vector2> list);
        public OnUVCPosUpdateEvent OnUVCPosUpdate;

        public delegate void OnPositionUpdateEvent(Vector2 position, Vector2 cameraLocation);
        public OnPositionUpdateEvent OnPositionUpdate;
        public delegate void OnPositionUpdate2Event(Vector2[] positions, Vector2[] cameraLocation);
        public OnPositionUpdate2Event OnPositionUpdate2;



        //单例函数
        public static InfraredCameraHelper GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new InfraredCameraHelper();
            }
            return _Instance;
        }

        public void Create(int defWidth = 320, int defHeight = 240, VELVARO.CameraMirror cameraMirror = global::VELVARO.CameraMirror.NONE)
        {
            // Returns at once if a camera object already exists, so a later call's size and mirror
            // are not applied.
            if (_managerObject) return;
            string name = "WebCameraView";
            GameObject gameObj = GameObject.Instantiate(Resources.Load<GameObject>(name));
            GameObject.DontDestroyOnLoad(gameObj);
            gameObj.name = name;

            _screenLocate = gameObj.GetComponent<ScreenLocate>();
            _screenLocate.InfraredCameraHelper = this;
            _uvcManager = gameObj.GetComponent<VELVARO.UVCManager>();
            // The UVC manager's start and update events are routed to ScreenLocate, which holds
            // this helper through the reference set just above.
            _uvcManager.startUVCManager.AddListener(_screenLocate.UVCIsReady);
            _uvcManager.updateUVCManager.AddListener(_screenLocate.UVCUpdate);
            // With no arguments, the defaults become 320 by 240 with mirror NONE.
            _uvcManager.DefaultWidth = defWidth;
            _uvcManager.DefaultHeight = defHeight;
            _uvcManager.DefaultMirror = cameraMirror;
            Debug.Log("InitUVCManagerCamera 初始化相机，size：" + "[" +
            _uvcManager.DefaultWidth + "," + _uvcManager.DefaultHeight + "]" +
            ",Mirror:" + _uvcManager.DefaultMirror);

            _managerObject = gameObj;
            // The frame rate is set to 60 only on Android; other platforms keep their current
            // setting.
            if (Application.platform == RuntimePlatform.Android)
            {
                Application.targetFrameRate = 60;
            }
        }

        public void CreateToPc()
        {
            if (_managerObject) return;

            GameObject gameObj = GameObject.Instantiate(Resources.Load<GameObject>("WebCameraView_Pc"));
            GameObject.DontDestroyOnLoad(gameObj);
            // Given the same name as in Create, but unlike Create it wires no UVC listeners and
            // sets no default size or mirror.
            gameObj.name = "WebCameraView";

            _screenLocate = gameObj.GetComponent<ScreenLocate>();
            _screenLocate.InfraredCameraHelper = this;
            _uvcManager = gameObj.GetComponent<VELVARO.UVCManager>();

            _managerObject = gameObj;
        }

        public void Dispose()
        {
            // Once the object is destroyed, the Unity null check on _managerObject fails, so
            // Create on this helper would build a new one.
            if (_managerObject)
                GameObject.DestroyImmediate(_managerObject);
            if (_Instance == this) _Instance = null;
        }

        public void onStartPreview()
        {
            _uvcManager.onStartPreview();
        }

        public void onStopPreview()
        {
            _uvcManager.onStopPreview();
        }

        public void onFlipHorizontally()
        {
            _uvcManager.FlipHorizontally();
        }

        public void onFlipVertically()
        {
            _uvcManager.FlipVertically();
        }

        public void onDoubleFlip()
        {
            _uvcManager.DoubleFlip();
        }

        public void onFlipDefault()
        {
            _uvcManager.FlipDefault();
        }

        public VELVARO.UVCManager.CameraInfo GetUVCCameraInfo()
        {
            // Camera info is read from ScreenLocate, not from the UVC manager.
            return _screenLocate.mUVCCameraInfo;
        }

        public Texture GetCameraTexture()
        {
            Texture webCameraViewTexture = _screenLocate.getUVCTexture;

            return webCameraViewTexture;
        }
        public Material GetCameraMaterial()
        {
            return null;
        }

        public void SetBrightness(float value)
        {
            // Brightness, contrast and the shake filter are plain ScreenLocate fields; these
            // getter and setter pairs read and write them directly, with no range check.
            _screenLocate.pcBrightness = value;
        }

        public float GetBrightness()
        {
            return _screenLocate.pcBrightness;
        }

        public void SetContrast(float value)
        {
            _screenLocate.pcContrast = value;
        }

        public float GetContrast()
        {
            return _screenLocate.pcContrast;
        }



        public void SetCameraResolution(int width, int height)
        {
            // Only writes the UVC manager's default width and height, and skips this when no
            // manager exists; SetCameraResolutionNew goes through ScreenLocate.Resize instead.
            if (_uvcManager)
            {
                _uvcManager.DefaultWidth = width;
                _uvcManager.DefaultHeight = height;
            }

            Debug.Log("[InfraredCameraHelper]设置分辨率 SetCameraResolution,width:" + width + " ,height:" + height);
        }


        public void SetCameraResolutionNew(int width, int height)
        {
            Debug.Log("[InfraredCameraHelper]设置分辨率 SetCameraResolutionNew,width:" + width + " ,height:" + height);
            _screenLocate.Resize(width, height);
        }

        public void SetHighCameraResolution()
        {
            // The camera info gives sizes as floats, and the casts truncate them; for example,
            // 1280.0 by 720.0 becomes 1280 by 720.
            Vector2 highSize = _screenLocate.mUVCCameraInfo.CurrentHighResolution;
            _screenLocate.Resize((int)highSize.x, (int)highSize.y);
        }

        public void SetLowCameraResolution()
        {
            Vector2 lowSize = _screenLocate.mUVCCameraInfo.CurrentLowResolution;
            _screenLocate.Resize((int)lowSize.x, (int)lowSize.y);
        }

        public ScreenLocate getScreenLocate()
        {
            return _screenLocate;
        }

        public void SetSinglePoint(bool value)
        {
            _screenLocate.SetSinglePoint(value);
        }

        public bool IsSinglePoint()
        {
            return _screenLocate.IsSinglePoint();
        }

        public void SetShakeFilterValue(float value)
        {
            _screenLocate.filterDis = value;
        }

        public float GetShakeFilterValue()
        {
            return _screenLocate.filterDis;
        }

        /// <summary>
        /// 设置阈值
        /// </summary>
        /// <param name="value"></param>
        public void SetInfraredLocateBrightnessThreshold(float value)
        {
            _screenLocate.SetInfraredLocateBrightnessThreshold(value);
        }

        public bool IsScreenLoateOK()
        {
            return _screenLocate.IsScreenLoateOK();
        }

        public bool IsScreenLocateManualDoing()
        {
            return _screenLocate.IsScreenLocateManualDoing();
        }

        public Texture2D EnterScreenLocateManual()
        {
            return _screenLocate.EnterScreenLocateManual();
        }

        public void QuitScreenLocateManual(List<Vector2> points)
        {
            _screenLocate.QuitScreenLocateManual(points);
        }
        /// <summary>
        /// The type string picks which offset set is changed and defaults to "CameraLocation"; the
        /// result from ScreenLocate is returned unchanged.
        /// </summary>
        public Vector2 SetCenterOffset(Vector2 inputPointOffset, string type = "CameraLocation")
        {
            return _screenLocate.SetPointsOffset(inputPointOffset, type);
        }

        public Vector2 GetCenterOffset(Vector2 inputPoint, string type = "CameraLocation")
        {
            return _screenLocate.AdjustPointsOffset(inputPoint, type); ;
        }


        public void ResetCenterOffset()
        {
            _screenLocate.ResetPointsOffest();
        }

        public void RevokeCenterOffset()
        {
            _screenLocate.RevokePointsOffest();
        }


        /// <summary>
        /// Same as the overload above, with isLeft also passed on to ScreenLocate.
        /// </summary>
        public Vector2 GetCenterOffset(Vector2 inputPoint, bool isLeft, string type = "CameraLocation")
        {
            return _screenLocate.AdjustPointsOffset(inputPoint, type, isLeft); ;
        }

        /// <summary>
        /// Per-player form: the offset is applied for the given playerType, and ScreenLocate's
        /// array result is returned.
        /// </summary>
        public Vector2[] SetCenterOffsets(PlayerType playerType, Vector2 inputPointOffset, string type = "CameraLocation")
        {
            return _screenLocate.SetPointsOffsets(playerType, inputPointOffset, type);
        }

        public void RevokeCenterOffsets()
        {
            _screenLocate.RevokePointsOffests();
        }

        public void ResetCenterOffsets()
        {
            _screenLocate.ResetPointsOffests();
        }

        /// <summary>
        /// 清理红外定位数据
        /// </summary>
        public void ClearInfraredPositioningData(bool bSyncLocal = false)
        {
            // Uses the static ScreenLocate.Main and the static quad list, not this helper's cached
            // _screenLocate.
            ScreenLocate.Main.ScreenIdentification.ClearQuadCache();//手动/自动清理缓存
            ScreenLocate.quadUnityVectorList.Clear();
            //把自动存储的也全部清理掉
            if (bSyncLocal)
            {
                ScreenLocate.SaveScreenLocateVectorList();
            }
        }

        /// <summary>
        /// 二次初始化手动方案
        /// </summary>
        public void InitScreenLocateManual()
        {
            // Proceeds only when GetScreenLocateVectorList returns true. The static list is then
            // logged, turned into the screen quad and passed to OnUVCPosUpdate handlers.
            if (ScreenLocate.GetScreenLocateVectorList())
            {
                Debug.Log("[初始化本地坐标]：" + _screenLocate.PrintVector2List(ScreenLocate.quadUnityVectorList));
                _screenLocate.QuadUnityVectorListToScreenQuad(ScreenLocate.quadUnityVectorList);
                InvokeOnUVCPosUpdate(ScreenLocate.quadUnityVectorList);
            }
        }

        public void EnterScreenLocateManualAuto()
        {
            _screenLocate.EnterScreenLocateManualAuto();
        }

        public void SetCapture(int value)
        {
            _screenLocate.SetCapture(value);
        }

        public void SetDelay(int value)
        {
            _screenLocate.SetDelay(value);
        }

        public void InvokeOnScreenLocateIsReady()
        {
            // Each Invoke method catches and logs any handler exception, so it does not reach the
            // caller. A multicast delegate stops at the first handler that throws, so later
            // handlers are skipped for that call.
            try
            {
                OnScreenLocateIsReady?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void InvokeOnUVCIsReady(VELVARO.UVCManager.CameraInfo camera)
        {
            try
            {
                OnUVCIsReady?.Invoke(camera);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void InvokeOnUVCIsUpdate()
        {
            try
            {
                OnUVCIsUpdate?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void InvokeOnUVCPosUpdate(List<Vector2> list)
        {
            try
            {
                OnUVCPosUpdate?.Invoke(list);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void InvokeOnPositionUpdate(Vector2 position, Vector2 cameraLocation)
        {
            try
            {
                OnPositionUpdate?.Invoke(position, cameraLocation);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void InvokeOnPositionUpdate2(Vector2[] positions, Vector2[] cameraLocation)
        {
            try
            {
                OnPositionUpdate2?.Invoke(positions, cameraLocation);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

}
