/*
 * Bridges Unity to a Java BLE manager on Android: it checks or requests runtime permissions,
 * starts scans through a proxy activity, connects, writes commands and relays Java callbacks as C#
 * events. Notifications arrive as one merged array of length-prefixed frames. Each frame is split
 * out, queued, and drained by a background thread that posts it to MainThreadDispatcher, so
 * OnCMDBLENotify subscribers run on the Unity main thread. The constructor wires the events and
 * starts the worker before registering the callback with Java. Cleanup stops the worker, empties
 * the queue and disconnects.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Android;
using System.Threading;
using System.Collections.Concurrent;

namespace BelraLio.CMD
{
    /// <summary>
    /// The numbers are set explicitly because CMDScannerCallbackProxy.onScanFailed casts the
    /// Java-side integer code straight to this enum, so a code outside 0 to 8 becomes an unnamed
    /// value instead of failing.
    /// </summary>
    public enum CMDScanState
    {
        SUCCESS = 0,
        TIMEOUT = 1,
        USER_CANCEL = 2,
        DEVICE_NULL = 3,
        DATA_NULL = 4,
        UNKNOWN_ERROR = 5,
        DOUBLE_TAP_EXIT = 6,
        CMDDenied = 7,
        CMDDontAsk = 8
    }

    public class CMDManager
    {
        public event Action<string, string> OnCMDDeviceFound;
        public event Action<CMDScanState, string> OnCMDScanFailed;
        public event Action OnCMDBLEConnected;
        public event Action OnCMDBLEDisconnected;
        public event Action OnCMDBLEReady;
        public event Action<byte[]> OnCMDBLENotify;
        public event Action<string> OnPermissionDenied;
        public event Action<string> OnPermissionDontAsk;

        private CMDScannerCallbackProxy scannerProxy;
        private CMDBleCallbackProxy bleCallbackProxy;
        /// <summary>
        /// StartScan's permission callback reads this field when it runs, not when it is created,
        /// so it scans for the most recently requested pattern.
        /// </summary>
        private string pendingScanPattern;

        private AndroidJavaObject unityActivity;
        private AndroidJavaClass bleManagerClass;
        private AndroidJavaObject bleManagerInst;
        private AndroidJavaClass transparentProxyActivityClass;

        /// <summary>
        /// GetRequiredPermissions returns this set from API 31 upward and BLE_PERMISSIONS below it.
        /// </summary>
        private readonly string[] BLE_PERMISSIONS_31 = new string[]
        {
            "android.permission.BLUETOOTH_SCAN",
            "android.permission.BLUETOOTH_CONNECT"
        };

        private readonly string[] BLE_PERMISSIONS = new string[]
        {
            "android.permission.ACCESS_FINE_LOCATION"
        };

        // 缓冲队列
        private readonly ConcurrentQueue<byte[]> notifyQueue = new ConcurrentQueue<byte[]>();

        // 通知事件
        private readonly AutoResetEvent notifyEvent = new AutoResetEvent(false);

        // 后台线程
        private Thread notifyWorker; 

        // 线程运行标志
        private volatile bool notifyWorkerRunning = false;


        /// <summary>
        /// Used only by DispatchToMainThreadWithThrottle, together with lastDispatchTime; frames
        /// posted by ProcessNotifyBackground are not throttled.
        /// </summary>
        private readonly int dispatchIntervalMs = 12;     // 最小间隔
        private long lastDispatchTime = 0;                // 上一次主线程派发时间

        public CMDManager()
        {
            unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                .GetStatic<AndroidJavaObject>("currentActivity");

            bleManagerInst = new AndroidJavaObject("com.ble.mycdmmanager.CMDBleManager", unityActivity);
            transparentProxyActivityClass = new AndroidJavaClass("com.ble.mycdmmanager.CMDTransparentProxyActivity");

            bleCallbackProxy = new CMDBleCallbackProxy();

            bleCallbackProxy.OnBLEConnectedEvent += () => OnCMDBLEConnected?.Invoke();
            bleCallbackProxy.OnBLEDisconnectedEvent += () => OnCMDBLEDisconnected?.Invoke();
            bleCallbackProxy.OnBLEReadyEvent += () => OnCMDBLEReady?.Invoke();

            // Java delivers several notifications in one array, each preceded by a 2-byte length
            // read by BitConverter in host byte order. On little-endian hardware, 03 00 AA BB CC
            // 01 00 DD yields the frames AA BB CC and DD.
            bleCallbackProxy.OnBLENotifyEvent += (byte[] mergedDataObj) =>
            {
                var arr = mergedDataObj as Array;
                if (arr == null)
                {
                    Debug.LogError($"[CMDManager] JNI 回调期望一个数组，但接收到: {mergedDataObj?.GetType()}");
                    return;
                }

                int len = arr.Length;
                byte[] outer = new byte[len];
                Buffer.BlockCopy(arr, 0, outer, 0, len);

                int offset = 0;
                // A single trailing byte cannot hold a length prefix, so it is dropped.
                while (offset + 2 <= outer.Length)
                {
                    ushort innerLen = BitConverter.ToUInt16(outer, offset);
                    offset += 2;

                    // A declared length that runs past the end drops that frame and every frame
                    // after it in this batch.
                    if (offset + innerLen > outer.Length)
                    {
                        Debug.LogWarning("[CMDManager] 数据长度超出合并数组范围");
                        break;
                    }

                    byte[] single = new byte[innerLen];
                    Array.Copy(outer, offset, single, 0, innerLen);
                    offset += innerLen;

                    // 统一走队列
                    EnqueueNotify(single);
                }
            };

            // The dispatcher must exist before the worker posts its first frame, because
            // ProcessNotifyBackground enqueues onto it.
            MainThreadDispatcher.EnsureCreated();

            // 启动后台解析线程
            StartNotifyWorker();

            // The callback is registered last, so Java callbacks can only arrive after the event
            // wiring and the worker are in place.
            bleManagerInst.Call("setCmdBleCallback", bleCallbackProxy);
        }

        public void SetUUIDs(string service, string write, string notify)
        {
            bleManagerInst.Call("setUUIDs", service, write, notify);
        }

        // API30 及以下使用 ACCESS_FINE_LOCATION，API31 及以上使用 BLUETOOTH_SCAN, BLUETOOTH_CONNECT
        private string[] GetRequiredPermissions()
        {
            int sdk = GetAndroidSDKInt();
            if (sdk < 31)
            {
                return BLE_PERMISSIONS;
            }
            else
            {
                return BLE_PERMISSIONS_31;
            }
        }

        /// <summary>
        /// Returns false as soon as one required permission is missing.
        /// </summary>
        private bool CheckAllBLEPermissions()
        {
            string[] perms = GetRequiredPermissions();
            foreach (string perm in perms)
            {
                if (!Permission.HasUserAuthorizedPermission(perm))
                {
                    return false;
                }
            }
            return true;
        }

        private int GetAndroidSDKInt()
        {
            using (AndroidJavaClass versionClass = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return versionClass.GetStatic<int>("SDK_INT");
            }
        }

        private void RequestAllPermissions(Action onAllGranted)
        {
            string[] allNeed = GetRequiredPermissions();
            RequestPermissionRecursive(allNeed, 0, onAllGranted);
        }

        /// <summary>
        /// Requests permissions one at a time and moves to the next only from the grant callback. A
        /// denial or a permanent denial raises its event and ends the chain, so onAllGranted is
        /// never called.
        /// </summary>
        private void RequestPermissionRecursive(string[] perms, int index, Action onAllGranted)
        {
            if (index >= perms.Length)
            {
                onAllGranted?.Invoke();
                return;
            }

            string permission = perms[index];
            PermissionManager.Request(
                permission,
                () => RequestPermissionRecursive(perms, index + 1, onAllGranted),
                () =>
                {
                    Debug.LogError("[CMDManager] 权限被拒绝：" + permission);
                    OnPermissionDenied?.Invoke(permission);
                },
                () =>
                {
                    Debug.LogError("[CMDManager] 权限永久拒绝：" + permission);
                    OnPermissionDontAsk?.Invoke(permission);
                }
            );
        }

        /// <summary>
        /// If every permission is already granted, doWork runs before this method returns.
        /// Otherwise it runs only after each permission is granted in turn, and not at all if one
        /// is refused.
        /// </summary>
        private void EnsureBLEPermissionThen(Action doWork)
        {
            if (CheckAllBLEPermissions())
            {
                doWork?.Invoke();
                return;
            }

            RequestAllPermissions(() => doWork?.Invoke());
        }

        public void StartScan(string pattern)
        {
            pendingScanPattern = pattern;
            EnsureBLEPermissionThen(() => LaunchTransparentProxyScan(pendingScanPattern));
        }

        private void LaunchTransparentProxyScan(string pattern)
        {
            // Each scan builds a new proxy, and that proxy replaces the previous one on the Java
            // side.
            scannerProxy = new CMDScannerCallbackProxy
            {
                OnDeviceFoundEvent = (name, mac) => OnCMDDeviceFound?.Invoke(name, mac),
                OnScanFailedEvent = (state, reason) => OnCMDScanFailed?.Invoke(state, reason)
            };

            // The callback is stored as a static on the Java activity class before the activity
            // starts, so the activity, launched by intent, can reach it without the callback being
            // passed in the intent.
            transparentProxyActivityClass.SetStatic("globalCMDScannerCallback", scannerProxy);

            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", unityActivity,
                new AndroidJavaClass("com.ble.mycdmmanager.CMDTransparentProxyActivity"));
            intent.Call<AndroidJavaObject>("putExtra", "pattern", pattern);
            unityActivity.Call("startActivity", intent);
        }

        /// <summary>
        /// The result is whatever connectMac returned, but only if doWork ran before
        /// EnsureBLEPermissionThen returned; otherwise it stays false.
        /// </summary>
        public bool ConnectMac(string mac)
        {
            if (string.IsNullOrEmpty(mac)) return false;

            bool result = false;
            EnsureBLEPermissionThen(() =>
            {
                result = bleManagerInst.Call<bool>("connectMac", mac);
            });
            return result;
        }

        /// <summary>
        /// Unlike Cleanup, this leaves the notify worker running. Frames still in the queue are
        /// discarded so they are not delivered after the link drops.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                bleManagerInst.Call("disconnect");
                // 清理缓冲队列
                ClearNotifyQueue();
                ValsaNiaLogger.Log(this, "[CMDManager] Disconnect called (OK)");
            }
            catch (Exception e)
            {
                ValsaNiaLogger.LogError(this, "[CMDManager] Disconnect error: " + e);
            }
        }

        /// <summary>
        /// Stops the worker first, waiting at most 500 ms, then empties the queue and disconnects.
        /// Any exception is logged, not thrown.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                ValsaNiaLogger.Log(this, "[CMDManager] <Disconnect> begin");

                StopNotifyWorker();

                ClearNotifyQueue();

                bleManagerInst.Call("disconnect");
                ValsaNiaLogger.Log(this, "[CMDManager] Cleanup done");
            }
            catch (Exception e)
            {
                ValsaNiaLogger.LogError(this, "[CMDManager] Cleanup error: " + e);
            }
        }
        public bool SendCommand(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return false;

            bool success;
            // Text made only of two-digit hex pairs, optionally separated by spaces, is sent as
            // raw bytes: "AA 01 ff" becomes 0xAA 0x01 0xFF. A word such as "CAFE" also matches and
            // goes out as bytes, while "A B" does not match and is sent as a string.
            if (Regex.IsMatch(text, @"^([0-9A-Fa-f]{2}\s*)+$"))
            {
                var bytes = ParseHexString(text);
                success = WriteBytes(bytes);
            }
            else
            {
                success = WriteString(text);
            }

            if (!success)
            {
                ValsaNiaLogger.LogError(this, "[CMDManager] Send failed, BLE not ready");
                return false;
            }

            ValsaNiaLogger.Log(this, "[CMDManager] Sent: " + text);
            return true;
        }

        /// <summary>
        /// A JNI exception becomes a false return, so SendCommand treats it the same as a link that
        /// is not ready.
        /// </summary>
        public bool WriteString(string str)
        {
            try
            {
                return bleManagerInst.Call<bool>("writeString", str);
            }
            catch (Exception e)
            {
                ValsaNiaLogger.LogError(this, "[CMDManager] writeString error: " + e);
                return false;
            }
        }

        public bool WriteBytes(byte[] bytes)
        {
            try
            {
                return bleManagerInst.Call<bool>("writeBytes", bytes);
            }
            catch (Exception e)
            {
                ValsaNiaLogger.LogError(this, "[CMDManager] writeBytes error: " + e);
                return false;
            }
        }

        /// <summary>
        /// Whitespace is removed and every two characters become one byte. For input that passed
        /// SendCommand's pattern, the compact length is always even.
        /// </summary>
        private byte[] ParseHexString(string hex)
        {
            try
            {
                string compact = Regex.Replace(hex, @"\s+", "");
                byte[] data = new byte[compact.Length / 2];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = Convert.ToByte(compact.Substring(i * 2, 2), 16);
                }
                return data;
            }
            catch
            {
                return null;
            }
        }

        #region 缓冲队列

        /// <summary>
        /// Null frames are ignored. Set wakes the worker so it does not wait out its 50 ms timeout.
        /// </summary>
        internal void EnqueueNotify(byte[] data)
        {
            if (data == null) return;

            notifyQueue.Enqueue(data);
            notifyEvent.Set();
        }

        /// <summary>
        /// The running flag stops a second call from starting another thread. As a background
        /// thread, the worker does not keep the process alive.
        /// </summary>
        private void StartNotifyWorker()
        {
            if (notifyWorkerRunning) return;

            notifyWorkerRunning = true;

            notifyWorker = new Thread(NotifyWorkerLoop)
            {
                IsBackground = true,
                Name = "CMDManager-NotifyWorker",
                Priority = System.Threading.ThreadPriority.AboveNormal
            };

            notifyWorker.Start();
        }

        private void StopNotifyWorker()
        {
            // Clearing the flag and then signalling the event lets the loop exit at its next check
            // without waiting for the timeout. The thread reference is dropped even if Join gives
            // up after 500 ms.
            notifyWorkerRunning = false;

            // 唤醒线程，让它退出
            notifyEvent.Set();

            try
            {
                notifyWorker?.Join(500);
            }
            catch { }

            notifyWorker = null;
        }
        private void ClearNotifyQueue()
        {
            while (notifyQueue.TryDequeue(out _)) { }
            ValsaNiaLogger.Log(this, "[CMDManager] NotifyQueue cleared");
        }

        #endregion

        #region 后台线程

        /// <summary>
        /// When the queue is empty the loop waits up to 50 ms, so it rechecks the running flag at
        /// least that often. Once it finds a frame, it drains the whole queue before waiting again.
        /// Exceptions are logged and the loop goes on.
        /// </summary>
        private void NotifyWorkerLoop()
        {
            while (notifyWorkerRunning)
            {
                try
                {
                    if (!notifyQueue.TryDequeue(out var data))
                    {
                        notifyEvent.WaitOne(50);
                        continue;
                    }

                    ProcessNotifyBackground(data);

                    // 批量消费队列，防止 Java 侧堆积
                    while (notifyQueue.TryDequeue(out data))
                    {
                        ProcessNotifyBackground(data);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[CMDManager] NotifyWorkerLoop error: " + e);
                }
            }
        }

        #endregion


        /// <summary>
        /// No parsing happens on this thread; the frame is only posted to the main thread, where
        /// OnCMDBLENotify subscribers receive this same array.
        /// </summary>
        private void ProcessNotifyBackground(byte[] bytes)
        {
            MainThreadDispatcher.Enqueue(() =>
            {
                OnCMDBLENotify?.Invoke(bytes);
            });
        }

        /// <summary>
        /// 按照 dispatchIntervalMs 最小间隔向主线程派发一次当前帧最新值
        /// </summary>
        private void DispatchToMainThreadWithThrottle(byte[] processed)
        {
            // A call that arrives less than 12 ms after the last dispatched one is dropped, not
            // delayed. With calls at 0, 5 and 13 ms, only the first and third are posted.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            if (now - lastDispatchTime >= dispatchIntervalMs)
            {
                lastDispatchTime = now;

                MainThreadDispatcher.Enqueue(() =>
                {
                    OnCMDBLENotify?.Invoke(processed);
                });
            }
        }

    }
}
