/*
 * Connects a Java-side UVC camera manager and a native texture plugin to a Unity Texture2D. Awake
 * creates the Java manager and Start checks camera permission. InitCamera sends size, format and
 * mirror mode to Java, captures the main-thread context, and registers this instance with the
 * native plugin under its hash code. The plugin calls the static TextureUpdateHandler with that
 * id. The handler routes the call to the matching instance, whose OnTextureUpdate moves onto the
 * main thread and either rebuilds the texture or copies in the latest frame. InitCamera must come
 * before any texture callback, because that is where the context is set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using AOT;
using UnityEngine;
using UnityEngine.Android;

namespace VELVARO
{
    public class UVCInterface_Android : UVCInterface
    {
        /// <summary>
        /// Used by the first InitCamera overload; the second overload replaces it with the caller's
        /// value.
        /// </summary>
        private CameraMirror mCameraMirror = CameraMirror.VERTICAL;
        /// <summary>
        /// Width and Height size the texture; InitCamera overwrites them, and so does
        /// OnTextureUpdate when the plugin reports a new frame size.
        /// </summary>
        private int Width = 1280;
        private int Height = 720;
        /// <summary>
        /// Exposed through tempCameraSize; nothing in this class changes it after initialisation.
        /// </summary>
        private int[] tempSize= { 1280, 720 };


        private static readonly string ActivityClassName = "com.tortero.myuvc.UsbPermissionActivity";

        private const string UVC_MANAGER = "com.tortero.myuvc.MyUVCManager";
        /// <summary>
        /// Created in Awake; stays null if the Java constructor throws, in which case the
        /// null-checked queries return false, null or an empty string.
        /// </summary>
        private AndroidJavaObject uvcManagerObj;

        /// <summary>
        /// Sent to Java as its ToString text in initCameraHelper and ChangeCameraInfo.
        /// </summary>
        private CameraFormat mCameraFormat;

        private Texture2D _cameraTexture = null;

        /// <summary>
        /// Filled by GetUvcCtrlList and read through UVCCtrls.
        /// </summary>
        private UVCCtrl[] uvcCtrls;
        /// <summary>
        /// Set in InitCamera; OnTextureUpdate posts work here so that Unity objects are touched
        /// only on the main thread.
        /// </summary>
        private SynchronizationContext mainContext;

        /// <summary>
        /// Gives the plugin the GPU handle and size of the texture it should write frames into.
        /// </summary>
        [DllImport("TransferTexture")]
        private static extern void SetTexture(System.IntPtr texture, int w, int h);

        /// <summary>
        /// Returns the render-thread function that GL.IssuePluginEvent runs to copy a frame.
        /// </summary>
        [DllImport("TransferTexture")]
        private static extern System.IntPtr GetRenderEventFunc();

        [DllImport("TransferTexture")]
        private static extern void RegisterTextureUpdateCallback(int id,TextureUpdateDelegate callback);

        [DllImport("TransferTexture")]
        private static extern void UnregisterTextureUpdateCallback(int id,TextureUpdateDelegate callback);

        /// <summary>
        /// Lets the single static callback route native calls to the right instance, keyed by
        /// GetHashCode.
        /// </summary>
        private static Dictionary<int, UVCInterface> mUVCInterfaces = new Dictionary<int, UVCInterface>();


        public override Texture2D CameraTexture
        {
            get { return _cameraTexture; }
        }

        public override UVCCtrl[] UVCCtrls
        {
            get { return uvcCtrls; }
        }

        public override int[] tempCameraSize
        {
            get
            {
                return tempSize;
            }
        }

        void Awake()
        {
            try
            {
                uvcManagerObj = new AndroidJavaObject(UVC_MANAGER);
            }
            catch (Exception e)
            {
                Debug.LogError("UVC_MANAGER Exception: " + e.Message);
            }
        }

        void Start()
        {
            OpenCameraPermisson();
        }


        void OnDestroy()
        {
            Remove(this);
            uvcManagerObj.Call("clearCameraHelper");
        }

        /// <summary>
        /// The old texture is destroyed first so each resize leaves only one camera texture alive.
        /// Apply uploads the texture so its native pointer is valid before it is handed to the
        /// plugin.
        /// </summary>
        void CreateTextureAndPassToPlugin()
        {
            if (_cameraTexture != null)
            {
                Destroy(_cameraTexture);
                _cameraTexture = null;
            }

            var texture = new Texture2D(Width, Height, TextureFormat.RGBA32, false);
            texture.filterMode = FilterMode.Point;
            texture.Apply();

            _cameraTexture = texture;

            // 将创建的texture的指针传给插件
            SetTexture(texture.GetNativeTexturePtr(), texture.width, texture.height);

            OnCameraTextureUpdated();
        }

        /// <summary>
        /// Example: the plugin reports 1920x1080 with bUpdate true, so Width and Height become 1920
        /// and 1080 and a new 1920x1080 RGBA32 texture is created. With bUpdate false, the size is
        /// ignored and only a frame copy is issued.
        /// </summary>
        public override void OnTextureUpdate(int width, int height,bool bUpdate)
        {
            mainContext.Post((__) =>
            {
                if (bUpdate)
                {
                    Debug.Log($"创建新纹理，size=[{width},{height}]");
                    Width = width;
                    Height = height;
                    CreateTextureAndPassToPlugin();
                }
                else
                {
                    // 将要来自OpenGL插件的数据复制到纹理中
                    GL.IssuePluginEvent(GetRenderEventFunc(), 1);
                }
            }, null);
        }

        /// <summary>
        /// The Java side returns an int; only 1 counts as previewing, and a missing manager reads
        /// as false.
        /// </summary>
        public override bool GetIsPreviewing()
        {
            if (uvcManagerObj != null)
            {
                int ret = uvcManagerObj.Call<int>("GetIsPreviewing");
                if (ret == 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Must run on Unity's main thread so that SynchronizationContext.Current is the context
        /// that posts back there.
        /// </summary>
        public override void InitCamera(int width, int height)
        {
            Width = width;
            Height = height;
            uvcManagerObj.Call("initCameraHelper", Width, Height, mCameraFormat.ToString(), mCameraMirror.ToString());
            mainContext = SynchronizationContext.Current;
            // Registration comes after mainContext is set, so a callback arriving at once can
            // already post.
            Add(this);
        }

        public override void InitCamera(int width, int height, CameraMirror cameraMirror)
        {
            Width = width;
            Height = height;
            mCameraMirror = cameraMirror;
            uvcManagerObj.Call("initCameraHelper", Width, Height, mCameraFormat.ToString(), mCameraMirror.ToString());
            mainContext = SynchronizationContext.Current;
            Add(this);
        }

        public override void OpenCamera()
        {
            uvcManagerObj.Call("OpenCamera");
        }

        public override void CloseCamera()
        {
            uvcManagerObj.Call("CloseCamera");
        }

        /// <summary>
        /// Width and Height are not changed here; the new size reaches the texture through
        /// OnTextureUpdate with bUpdate true.
        /// </summary>
        public override void ChangeCameraInfo(int width, int height)
        {
            uvcManagerObj.Call("ChangeCameraInfo", width, height, mCameraFormat.ToString());
        }

        /// <summary>
        /// Returns null when there is no manager or the Java array's raw pointer is zero.
        /// </summary>
        public override string[] GetSupportedResolutions()
        {
            if (uvcManagerObj != null)
            {
                var array = uvcManagerObj.Call<AndroidJavaObject>("GetSupportedResolutions").GetRawObject();
                if (array != IntPtr.Zero)
                {
                    return AndroidJNIHelper.ConvertFromJNIArray<string[]>(array);
                }
            }
            return null;
        }

        public override void FlipHorizontally()
        {
            uvcManagerObj.Call("FlipHorizontally");
        }

        public override void FlipVertically()
        {
            uvcManagerObj.Call("FlipVertically");
        }

        public override void DoubleFlip()
        {
        }

        public override void FlipDefault()
        {
        }

        public override void resetControlParams()
        {
            uvcManagerObj.Call("resetControlParams");
        }

        /// <summary>
        /// The Java side returns a bare JSON array, which JsonUtility cannot parse at top level. It
        /// is therefore wrapped: "[...]" becomes {"uvcCtrls":[...]} and is read into
        /// UVCCtrlWrapper. The result is stored in uvcCtrls, a failed parse keeps the previous
        /// array, and the return value is always an empty string.
        /// </summary>
        public override string GetUvcCtrlList()
        {
            if (uvcManagerObj != null)
            {
                string json = uvcManagerObj.Call<string>("GetUvcCtrlList");
                string wrappedJson = "{\"uvcCtrls\":" + json + "}";
                var wrapper = JsonUtility.FromJson<UVCCtrlWrapper>(wrappedJson);
                if (wrapper != null && wrapper.uvcCtrls != null)
                {
                    uvcCtrls = wrapper.uvcCtrls;
                }
                else
                {
                    Debug.LogError("Failed to parse JSON data.");
                }
            }
            return "";
        }

        public override void SetBrightness(int value)
        {
            uvcManagerObj.Call("SetBrightness", value);
        }

        public override void SetContrast(int value)
        {
            uvcManagerObj.Call("SetContrast", value);
        }

        /// <summary>
        /// Only PU_BRIGHTNESS and PU_CONTRAST are forwarded and return 0; any other type makes no
        /// call and returns -1.
        /// </summary>
        public override int SetCtrlValue(string type, int value)
        {
            int result = -1;
            if (type == "PU_BRIGHTNESS")
            {
                uvcManagerObj.Call("SetBrightness", value);
                result = 0;
            }
            else if (type == "PU_CONTRAST")
            {
                uvcManagerObj.Call("SetContrast", value);
                result = 0;
            }


            return result;
        }


        /// <summary>
        /// If permission is already held, it proceeds at once; otherwise the request result arrives
        /// later through the callbacks below.
        /// </summary>
        void OpenCameraPermisson()
        {
            if (Permission.HasUserAuthorizedPermission(Permission.Camera))
            {
                Debug.LogError("HasUserAuthorizedPermission！");
                OnCameraPermissionGranted();
            }
            else
            {
                // The callbacks need to be setup so that events are handled. It's the duty of the developer to
                // keep track of the permission request by using the callbacks (not the UnityEngine.Android.Permission.RequestUserPermission return value)
                PermissionCallbacks callbacks = new PermissionCallbacks();
                callbacks.PermissionDenied += PermissionCallbacks_PermissionDenied;
                callbacks.PermissionGranted += PermissionCallbacks_PermissionGranted;
                callbacks.PermissionDeniedAndDontAskAgain += PermissionCallbacks_PermissionDeniedAndDontAskAgain;

                // Request a permission - the user will be presented with a dialog with the options Allow / Deny (and possibly "Don't ask again") (depending on Android version and user action)
                Permission.RequestUserPermission(Permission.Camera, callbacks);
            }
        }

        void PermissionCallbacks_PermissionDenied(string PermissionName)
        {
            Debug.LogError($"PermissionCallbacks_PermissionDenied[{PermissionName}]");
        }

        void PermissionCallbacks_PermissionGranted(string PermissionName)
        {
            Debug.Log($"PermissionCallbacks_PermissionGranted[{PermissionName}]");

            OnCameraPermissionGranted();
        }

        /// <summary>
        /// Follows the same path as a granted permission.
        /// </summary>
        void PermissionCallbacks_PermissionDeniedAndDontAskAgain(string PermissionName)
        {
            Debug.Log($"PermissionCallbacks_PermissionDeniedAndDontAskAgain[{PermissionName}]");
            OnCameraPermissionGranted();
        }

        /// <summary>
        /// The delegate is kept in a static field so the garbage collector does not reclaim it
        /// while native code holds its pointer. Dictionary.Add throws if the same instance is added
        /// twice without Remove.
        /// </summary>
        public static void Add(UVCInterface myUVCInterface)
        {
            int keyId = myUVCInterface.GetHashCode();
            textureUpdateDelegate = new TextureUpdateDelegate(TextureUpdateHandler);
            mUVCInterfaces.Add(keyId, myUVCInterface);
            RegisterTextureUpdateCallback(keyId, textureUpdateDelegate);
        }
        /// <summary>
        /// Unregisters from the plugin before dropping the dictionary entry, so the handler does
        /// not receive this id after removal.
        /// </summary>
        public static void Remove(UVCInterface myUVCInterface)
        {
            int keyId = myUVCInterface.GetHashCode();
            UnregisterTextureUpdateCallback(keyId, textureUpdateDelegate);
            mUVCInterfaces.Remove(keyId);
        }

        /// <summary>
        /// The signature must match what the native plugin calls: id, new width and height, and
        /// whether the size changed.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void TextureUpdateDelegate(int id, int width, int height, bool bUpdate);

        static TextureUpdateDelegate textureUpdateDelegate;
        
        /// <summary>
        /// The attribute lets ahead-of-time compiled builds expose this static method as a native
        /// callback.
        /// </summary>
        [MonoPInvokeCallback(typeof(TextureUpdateDelegate))]
        private static void TextureUpdateHandler(int id, int width, int height, bool bUpdate)
        {
            // Ids with no registered instance are ignored.
            UVCInterface uvcInterface = mUVCInterfaces.ContainsKey(id) ? mUVCInterfaces[id] : null;
            if (uvcInterface != null)
            {
                uvcInterface.OnTextureUpdate(width, height, bUpdate);
            }
        }
        
        public override void ChangeCameraInfoCallback(int width, int height)
        {
        }
    }
}
