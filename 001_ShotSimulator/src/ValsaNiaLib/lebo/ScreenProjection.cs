/*
 * Drives an Android screen-projection SDK through a Java object and reacts to its callbacks, which
 * arrive as tagged messages through MsgReceiver. Init creates one persistent instance, and Start
 * subscribes to MsgReceiver and initialises the SDK with the current activity. A successful auth
 * starts device browsing; Connect records a pending device, and the connect callback promotes it
 * to connected and starts mirroring. After browsing stops, it restarts only while no device is
 * pending or connected. Release and OnDestroy unsubscribe, unbind the SDK and dispose the Java
 * handles.
 */
using UnityEngine;
using ValsaNiaLib;

namespace ValsaNiaLib.lebo
{
	public class ScreenProjection : MonoBehaviour
	{
		public static ScreenProjection ins;

		/// <summary>
		/// Set by Release so that callbacks arriving before the deferred Destroy runs are ignored.
		/// </summary>
		bool _released = false;

        AndroidJavaObject _objectScreenProjection;
        AndroidJavaClass _classUnityPlayer;
        AndroidJavaObject _currentActivity;

        /// <summary>
        /// Set just before the initSDK call, so UnbindSDK calls unBindSdk only once the Java object
        /// exists.
        /// </summary>
        bool _hasCallInitedSDK;
        bool _browsing;
        public static int mirrorResolutionID = 2;// 0:720P 16Mbps 1: 1080P 16Mbps 2: 1080P 40Mbps
        /// <summary>
        /// Two-element arrays holding uid then name. _connectingDevice holds the device from
        /// Connect until onConnect moves it to _connectedDevice.
        /// </summary>
        string[] _connectingDevice;
        bool _authed;
        string[] _connectedDevice;
        /// <summary>
        /// Starts far in the past, so the first Init is never blocked by the 0.5 second guard.
        /// </summary>
        static float _lastReleaseTime = -100;

        public static void Init()
        {
            if(ins)
            {
                return;
            }
            if(Time.realtimeSinceStartup - _lastReleaseTime < 0.5f)
            {// 销毁后0.5秒内再有人来初始化，则不让，直接return
                return;
            }
			ins = new GameObject("ScreenProjection").AddComponent<ScreenProjection>();
			GameObject.DontDestroyOnLoad(ins);
        }

        public static void Release()
        {
            if(ins)
            {
                // Recording the time and clearing ins here makes any Init within the next 0.5
                // seconds return without creating an instance.
                _lastReleaseTime = Time.realtimeSinceStartup;
                ins._released = true;
                GameObject.Destroy(ins.gameObject);
                ins = null;
            }
        }

        void OnDestroy()
        {
            // Also recorded here, so a destroy that does not go through Release still starts the
            // 0.5 second guard.
            _lastReleaseTime = Time.realtimeSinceStartup;
            MsgReceiver.ins.onMessage -= onMessage;
            UnbindSDK();
            if(_objectScreenProjection != null)
            {
                _objectScreenProjection.Dispose();
            }
            if(_classUnityPlayer != null)
            {
                _classUnityPlayer.Dispose();
            }
            if(_currentActivity != null)
            {
                _currentActivity.Dispose();
            }
        }

        void Start()
        {
            MsgReceiver.ins.onMessage += onMessage;
            InitSDK();
        }

        void InitSDK()
        {
            MsgReceiver.ins.Log("在unity中初始化");
            _objectScreenProjection = new AndroidJavaObject("com.example.valsanialib.lebo.ScreenProjection");
            _classUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _currentActivity = _classUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            _hasCallInitedSDK = true;
            _objectScreenProjection.Call("initSDK", _currentActivity);
        }

        void UnbindSDK()
        {
            if(_hasCallInitedSDK)
            {
                _objectScreenProjection.Call("unBindSdk");
            }
        }

        public void StartBrowse()
        {
            // Browsing is refused until onAuthSuccess has set _authed, and a second call while
            // already browsing is ignored.
            if(!_authed)
            {
                return;
            }
            if(_browsing)
            {
                return;
            }

            _browsing = true;
            _objectScreenProjection.Call("startBrowse");
        }

        public void StopBrowse()
        {
            if(_browsing)
            {
                _browsing = false;
                _objectScreenProjection.Call("stopBrowse");
            }
        }

        public void Connect(string uid, string name)
        {
            // Remembered so that onConnect can mark this device as connected; a later Connect
            // before that callback replaces it.
            _connectingDevice = new string[2]{uid, name};
            _objectScreenProjection.Call("connect", uid);
        }

        public void setPassword(string text)
        {
            _objectScreenProjection.Call("setPassword", text);
        }

        public void StartMirror()
        {
            // Reads the static mirrorResolutionID at call time, so changing it affects only later
            // mirror starts.
            _objectScreenProjection.Call("startMirror", mirrorResolutionID);
        }

        public void GetConnectList()
        {
            _objectScreenProjection.Call("getConnectList");
        }

        #region 回调
        void onMessage(string tag, string msg)
        {
            // Unknown tags are ignored, and so is every tag after Release.
            if(_released)
            {
                return;
            }
            if(tag == "lebo.onAuthSuccess")
            {
                onAuthSuccess();
            }
            else if(tag == "lebo.onConnect")
            {
                onConnect();
            }
            else if(tag == "lebo.onDisconnect")
            {
                onDisconnect();
            }
            else if(tag == "lebo.onStart")
            {
                onStart();
            }
            else if(tag == "lebo.onStop")
            {
                onStop();
            }
            else if(tag == "lebo.onError")
            {
                onError(msg);
            }
            else if(tag == "lebo.onBrowseStop")
            {
                onBrowseStop();
            }
		}

        void onAuthSuccess()
        {
            _authed = true;
            StartBrowse();
        }

        void onBrowseStop()
        {
            _browsing = false;
            // Browsing resumes only while no device is pending or connected, so it stays off
            // during a session.
            if(!HasDeviceInConnect())
            {
                StartBrowse();
            }
        }

        void onConnect()
        {
            // Mirroring starts as soon as the SDK reports the connection.
            _connectedDevice = _connectingDevice;
            _connectingDevice = null;
            StartMirror();
        }

        void onDisconnect()
        {
            // Clearing both slots lets the next onBrowseStop restart browsing.
            _connectedDevice = null;
            _connectingDevice = null;
        }

        void onStart()
        {
        }

        void onStop()
        {
        }

        void onError(string text)
        {
            PopupMgr.ins.ShowTipTop(text);
            // The tip is shown for every error; the password error also opens the password input
            // on the view, if one exists.
            if(text == "请输入密码")
            {
                ScreenProjectionView.ins?.ShowInputPWD();
            }
        }
        #endregion

        #region 工具
        public bool HasDeviceInConnect()
        {
            return _connectingDevice != null || _connectedDevice != null;
        }
        #endregion
    }
}
