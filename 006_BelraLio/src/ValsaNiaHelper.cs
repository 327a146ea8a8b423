/*
 * Serves as the single Unity entry point to the SDK. Awake adds network, Bluetooth, aim-handling
 * and shot-checking components to one persistent GameObject and gives each a reference back to
 * this helper. Public methods forward to those components: account and leaderboard calls go to
 * valsaNiaNetwork, connection, filter and sensor settings to bluetoothAim, and calibration to
 * aimHandler. The components report back through the internal Invoke methods, which raise the
 * public callbacks and catch handler exceptions. Several methods read state kept on bluetoothAim,
 * above all bluetoothStatus, which gates the companion-manager setting and both rotation feeds.
 */
using System;
using zaldarel;
using BelraLio.CMD;
using UnityEngine;

namespace BelraLio
{
    public class ValsaNiaHelper : MonoBehaviour
    {
        /// <summary>
        /// Cached helper returned by GetInstance. Only GetInstance assigns it, so helpers made by
        /// NewInstance are never stored here.
        /// </summary>
        private static ValsaNiaHelper _Instance;
        /// <summary>
        /// These four references are set in Awake and are null before it runs. AddComponent runs
        /// Awake at once on an active GameObject, so they are set by the time GetInstance or
        /// NewInstance returns.
        /// </summary>
        internal ValsaNiaNetwork valsaNiaNetwork;
        internal BluetoothAim_SDK bluetoothAim;
        internal AimHandler_SDK aimHandler;
        internal ShootChecker_SDK shootChecker;

        public CalibrateDataStorageMode calibrateDataStorageMode = CalibrateDataStorageMode.Remote;

        #region Event

        /// <summary>
        /// Some callbacks are plain delegate fields without the event keyword: this one,
        /// OnShooting, OnFunctionKeyPress, OnFunctionKeyLongPress, OnBleDeviceState and
        /// OnDeviceAndSystemInfoEvent. Outside code can assign them with =, which replaces every
        /// earlier handler, and can also invoke them. The event members only allow += and -=.
        /// </summary>
        public Action OnBluetoothModuleInited;

        public delegate void ShootingEvent(float speed);

        public ShootingEvent OnShooting;

        public delegate void BluetoothStatusChangedEvent(BluetoothStatusEnum oldStatus, BluetoothStatusEnum newStatus);

        public event BluetoothStatusChangedEvent OnBluetoothStatusChanged;

        public delegate void BluetoothErrorEvent(BluetoothError error, string message);

        public event BluetoothErrorEvent OnBluetoothError;

        public delegate void CMDStateEvent(CMD.CMDScanState state, string message);

        public event CMDStateEvent OnCMDState;

        public Action OnFunctionKeyPress;

        public Action OnFunctionKeyLongPress;

        public delegate void RotationUpdateEvent(Quaternion rotation);

        /// <summary>
        /// Raised only while bluetoothAim reports Connected. InvokeOnRotationUpdate drops samples
        /// that arrive in any other status.
        /// </summary>
        public event RotationUpdateEvent OnRotationUpdate;

        public delegate void BleDeviceEvent(BluetoothDeviceType bleDeviceType, BluetoothDeviceStatus gunStatusEnum);

        public BleDeviceEvent OnBleDeviceState;

        public delegate void DeviceAndSystemInfoEvent(ConnectPlatform connectPlatform, BluetoothDeviceType bleDeviceType);

        public DeviceAndSystemInfoEvent OnDeviceAndSystemInfoEvent;

        #endregion

        private void Awake()
        {
            // Keeps the GameObject, and so every component added below, alive across scene loads.
            DontDestroyOnLoad(gameObject);
            // Added without keeping a reference, so any later access to it needs GetComponent.
            gameObject.AddComponent<AOTAdapter_SDK>();
            valsaNiaNetwork = gameObject.AddComponent<ValsaNiaNetwork>();
            bluetoothAim = gameObject.AddComponent<BluetoothAim_SDK>();
            aimHandler = gameObject.AddComponent<AimHandler_SDK>();
            shootChecker = gameObject.AddComponent<ShootChecker_SDK>();
            // Back-references are assigned only after all four components exist. Unity runs each
            // component's Awake inside AddComponent, before these lines, so code in those
            // components can rely on valsaNiaHelper only from Start or later calls.
            valsaNiaNetwork.valsaNiaHelper = this;

            bluetoothAim.valsaNiaHelper = this;
            aimHandler.valsaNiaHelper = this;
            shootChecker.valsaNiaHelper = this;

            // The Windows registration must come after the AddComponent calls, because
            // CreateBluetoothWindows goes through bluetoothAim, which is null before them.
            if (BluetoothWindows.IsWindows())
            {
                BleWinHelper.RegisterTo(this, CreateBluetoothWindows(), "first");
            }
        }

        public static ValsaNiaHelper GetInstance()
        {
            // Unity's overloaded bool test treats a destroyed component as missing. After the
            // object is destroyed, the next call builds a fresh GameObject with a new set of
            // components.
            if (!_Instance)
            {
                _Instance = new GameObject(typeof(ValsaNiaHelper).Name).AddComponent<ValsaNiaHelper>();
            }

            return _Instance;
        }

        public static ValsaNiaHelper NewInstance()
        {
            // Each call builds a separate GameObject with its own full set of components and, on
            // Windows, its own registration from Awake. It leaves _Instance untouched, so
            // GetInstance keeps creating or returning its own cached helper.
            return new GameObject(typeof(ValsaNiaHelper).Name).AddComponent<ValsaNiaHelper>();
        }

        public BluetoothWindows CreateBluetoothWindows()
        {
            // Depends on bluetoothAim having been added, which Awake does before calling this.
            return bluetoothAim.CreateWindowBLE();
        }


        /// <summary>
        /// 根据 phone 发送验证短信。
        /// 如果验证码发送成功，将会收到网络异步通知。
        /// 收到的验证码5分钟内有效。
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="language">1为中文，2为英文</param>
        /// <param name="callback"></param>
        public void SendPhoneValidateCode(string phone,int language, Action<RequestResult> callback)
        {
            // The account, season and leaderboard methods down to GetCustomLeaderboard pass their
            // arguments unchanged to valsaNiaNetwork. They return nothing, and results arrive only
            // through the callback.
            valsaNiaNetwork.SendPhoneValidateCode(phone,language, callback);
        }

        /// <summary>
        /// 验证手机验证码是否正确
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="code"></param>
        /// <param name="callback"></param>
        public void ValidatePhone(string phone, int code, Action<RequestResult> callback)
        {
            // Forwards under a different name, ValidatePhoneCode. Likewise ValidateEmail maps to
            // ValidateEmailCode, Register to RegisterByCode and ResetPassword to
            // ResetPasswordByAccount.
            valsaNiaNetwork.ValidatePhoneCode(phone, code, callback);
        }

        /// <summary>
        /// 根据 email 发送验证邮件。
        /// 如果验证码发送成功，将会收到网络异步通知。
        /// 收到的验证码5分钟内有效。
        /// </summary>
        /// <param name="email"></param>
        /// <param name="language">1为中文，2为英文</param>
        /// <param name="callback"></param>
        public void SendEmailValidateCode(string email,int language, Action<RequestResult> callback)
        {
            valsaNiaNetwork.SendEmailValidateCode(email,language, callback);
        }

        /// <summary>
        /// 验证邮箱验证码是否正确
        /// </summary>
        /// <param name="email"></param>
        /// <param name="code"></param>
        /// <param name="callback"></param>
        public void ValidateEmail(string email, int code, Action<RequestResult> callback)
        {
            valsaNiaNetwork.ValidateEmailCode(email, code, callback);
        }

        /// <summary>
        /// 使用验证码注册账号
        /// </summary>
        /// <param name="serverIndex"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="email"></param>
        /// <param name="phone"></param>
        /// <param name="code"></param>
        /// <param name="callback"></param>
        public void Register(int serverIndex, string username, string password, string email, string phone, int code, Action<RequestResult> callback)
        {
            valsaNiaNetwork.RegisterByCode(serverIndex, username, password, email, phone, code, callback);
        }

        /// <summary>
        /// 根据 邮箱 或 电话 和 验证码 重置账号密码
        /// </summary>
        /// <param name="serverIndex"></param>
        /// <param name="account"></param>
        /// <param name="codeAccount"></param>
        /// <param name="code"></param>
        /// <param name="newPassword"></param>
        /// <param name="callback"></param>
        public void ResetPassword(int serverIndex, string account, string codeAccount, int code, string newPassword, Action<RequestResult> callback)
        {
            valsaNiaNetwork.ResetPasswordByAccount(serverIndex, account, codeAccount, code, newPassword, callback);
        }


        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="callback"></param>
        public void Login(string gameID, string channelID, string username, string password, Action<LoginResult> callback)
        {
            valsaNiaNetwork.Login(gameID, channelID, username, password, callback);
        }

        /// <summary>
        /// 登出
        /// </summary>
        /// <param name="callback"></param>
        public void Logout(Action<bool> callback)
        {
            valsaNiaNetwork.Logout(callback);
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="callback"></param>
        public void GetUserInfo(Action<GetUserInfoResult> callback)
        {
            valsaNiaNetwork.GetUserInfo(callback);
        }


        /// <summary>
        /// 保存用户名
        /// </summary>
        /// <param name="nickname">新的用户名</param>
        /// <param name="callback"></param>
        public void SaveUserName(string nickname, Action<RequestResult> callback)
        {
            valsaNiaNetwork.SaveUserName(nickname, callback);
        }


        /// <summary>
        /// 保存当前用户信息
        /// </summary>
        /// <param name="callback"></param>
        public void SaveUserInfo(UserInfoExtended userInfo, Action<RequestResult> callback)
        {
            valsaNiaNetwork.SaveUserInfo(userInfo, callback);
        }


        /// <summary>
        /// 赛季上传记录
        /// </summary>
        public void UploadSeasonSinglePlayerGameRes(string secret, int score, Action<RequestResult> callback)
        {
            valsaNiaNetwork.UploadSeasonSinglePlayerGameRes(secret, score, callback);
        }

        /// <summary>
        /// 赛季上传记录
        /// </summary>
        public void UploadSeasonPKGameRes(string roomKey, string secret, int p2ID, int gameRes, Action<RequestResult> callback)
        {
            valsaNiaNetwork.UploadSeasonPKGameRes(roomKey, secret, p2ID, gameRes, callback);
        }

        /// <summary>
        /// 赛季排行榜（按游戏类型）
        /// </summary>
        /// <param name="callback"></param>
        public void GetSeasonRankListByGameType(string secret, int rankArea, string country, string state, string city, Action<RequestResult> callback)
        {
            valsaNiaNetwork.GetSeasonRankListByGameType(secret, rankArea, country, state, city, callback);
        }

        /// <summary>
        /// 赛季排行榜（自定义玩法）
        /// </summary>
        /// <param name="rankType"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        public void GetSeasonRankListByCustom(string secret, int rankArea, string country, string state, string city, int rankType, int count, Action<RequestResult> callback)
        {
            valsaNiaNetwork.GetSeasonRankListByCustom(secret, rankArea, country, state, city, rankType, count, callback);
        }

        /// <summary>
        /// 查询当前用户排名（按游戏类型）
        /// </summary>
        /// <param name="rankType"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        public void GetUserRankByGameType(string secret, int rankArea, string country, string state, string city, int rankType, int count, Action<RequestResult> callback)
        {
            valsaNiaNetwork.GetUserRankByGameType(secret, rankArea, country, state, city, rankType, count, callback);
        }
        /// <summary>
        /// 上传自定义排行榜分数
        /// </summary>
        public void UploadCustomLeaderboardScore(string secret, int taskId, int difficultType, int modeType, int deviceType, int score, Action<RequestResult> callback)
        {
            valsaNiaNetwork.UploadCustomLeaderboardScore(secret, taskId, difficultType, modeType, deviceType, score, callback);
        }

        /// <summary>
        /// 获取自定义排行榜分数
        /// </summary>
        public void GetCustomLeaderboard(string secret, int taskId, int difficultType, int modeType, int deviceType, int timeType, Action<RequestResult> callback)
        {
            valsaNiaNetwork.GetCustomLeaderboard(secret, taskId, difficultType, modeType, deviceType, timeType, callback);
        }

        #region Interface

        /// <summary>
        /// 设置过滤器
        /// </summary>
        /// <param name="name"></param>
        public void SetFilters(string name = "")
        {
            // Null, empty or whitespace-only names, including the default argument, are stored as
            // an empty string, so this setter never writes null into filters.
            if (!string.IsNullOrWhiteSpace(name))
                bluetoothAim.filters = name;
            else
                bluetoothAim.filters = "";
        }

        public string GetFilters()
        {
            return bluetoothAim.filters;
        }

        public void SetIsConnectName(bool useName)
        {
            bluetoothAim.isConnectName = useName;
        }

        public bool GetIsConnectName()
        {
            return bluetoothAim.isConnectName;
        }

        public void SetConnectMacStr(string macStr)
        {
            // Unlike SetFilters, blank input is ignored rather than cleared, so the previous MAC
            // string stays in place. For example, SetConnectMacStr(" ") leaves connectMacStr
            // unchanged.
            if (!string.IsNullOrWhiteSpace(macStr))
                bluetoothAim.connectMacStr = macStr;
        }

        public string GetConnectMacStr()
        {
            return bluetoothAim.connectMacStr;
        }


        /// <summary>
        /// 修改陀螺仪数据轴向配置。SDK默认的配置方式为 AAA ,附属的XYZ为默认的陀螺仪罗经测量出来的数据。
        /// </summary>
        /// <param name="sensorAxisType">有8种组合，需要测试确认需要的配置。（均由小写的iou改大写IOU的来的）</param>
        public void SetSensorAxisType(SensorAxisType sensorAxisType)
        {
            bluetoothAim.sensorAxisType = sensorAxisType;
            // Only records the axis type on bluetoothAim. The log line appears only when
            // ValsaNiaLogger.isDebug is true.
            ValsaNiaLogger.Log(this, "SetSensorAxisType:" + bluetoothAim.sensorAxisType.ToString());
        }

        /// <summary>
        /// Android可以配置是否使用配对管理器，配对管理器会自动执行配对，防止出现配对不上的问题。
        /// </summary>
        /// <param name="isUseCompanionDeviceManager"></param>
        public bool UseCompanionDeviceManager(bool isUseCompanionDeviceManager = true)
        {
            // Allowed only while the status is None (disconnected); otherwise the current setting is
            // returned unchanged and an error is logged.
            if (bluetoothAim.bluetoothStatus != BluetoothStatusEnum.None)
            {
                ValsaNiaLogger.LogError(this, "[SetUseCompanionDeviceManager] 只能在断开状态下调用！");
                return bluetoothAim.isUseCompanionDeviceManager;
            }

            bluetoothAim.isUseCompanionDeviceManager = isUseCompanionDeviceManager;

            // After the status check passes, the CMD manager is initialised or cleared to match
            // the new flag, and the requested value is returned. A return value that differs from
            // the argument therefore means the call was rejected.
            if (isUseCompanionDeviceManager)
            {
                bluetoothAim.InitCMDManager();
            }
            else
            {
                bluetoothAim.ClearCMDManager();
            }

            return isUseCompanionDeviceManager;
        }

        public bool GetUseCompanionDeviceManagerStatus()
        {
            return bluetoothAim.isUseCompanionDeviceManager;
        }

        /// <summary>
        /// 只能再断开蓝牙连接状态下调用本方法，否则无效并输出日志。
        /// </summary>
        /// <param name="userTags">玩家信息</param>
        /// <param name="deviceId">远程服务器的唯一ID，对应远程设备表信息</param>
        public void Connect(string userTags, int deviceId, bool bRecreateDeviceInfo = false)
        {
            // Connect, ClearDeviceInfo and GetDeviceInfo share the same guards: userTags must be
            // non-empty and deviceId must be at least 1. They share the same message text too. For
            // example, Connect("", 5) and Connect("p1", 0) both return without touching
            // bluetoothAim. The error goes through ValsaNiaLogger, so it is silent unless isDebug
            // is true.
            if (userTags == null || userTags.Length == 0)
            {
                ValsaNiaLogger.LogError(this, "清除信息错误，userTags不能为空！");
                return;
            }

            if (deviceId <= 0)
            {
                ValsaNiaLogger.LogError(this, "清除信息错误，deviceId 不能小于等于 0！");
                return;
            }

            // Device info for userTags and deviceId is prepared first, with bRecreateDeviceInfo
            // passed through, and only then does the connection start. Swapping these two calls
            // would start the connection before its device info is set up.
            bluetoothAim.initAimDeviceInfo(userTags, deviceId, bRecreateDeviceInfo);
            bluetoothAim.ConnectFormType();
        }

        /// <summary>
        /// 清除指定玩家的指定设备信息缓存
        /// </summary>
        /// <param name="userTags"></param>
        /// <param name="deviceId"></param>
        public void ClearDeviceInfo(string userTags, int deviceId)
        {
            if (userTags == null || userTags.Length == 0)
            {
                ValsaNiaLogger.LogError(this, "清除信息错误，userTags不能为空！");
                return;
            }

            if (deviceId <= 0)
            {
                ValsaNiaLogger.LogError(this, "清除信息错误，deviceId 不能小于等于 0！");
                return;
            }

            // Clears only the cache entry for this userTags and deviceId pair, through
            // bluetoothAim.
            bluetoothAim.onClearAimDeviceInfoByDeviceId(userTags, deviceId);
        }

        /// <summary>
        /// 获得当前玩家的指定设备信息
        /// </summary>
        /// <param name="userTags"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public AimDeviceInfo GetDeviceInfo(string userTags, int deviceId)
        {
            if (userTags == null || userTags.Length == 0)
            {
                ValsaNiaLogger.LogError(this, "清除信息错误，userTags不能为空！");
                // Invalid arguments yield null without any lookup on bluetoothAim.
                return null;
            }

            if (deviceId <= 0)
            {
                ValsaNiaLogger.LogError(this, "清除信息错误，deviceId 不能小于等于 0！");
                return null;
            }

            return bluetoothAim.onGetAimDeviceInfos(userTags, deviceId);
        }

        public void Disconnect()
        {            
            // No status check here. The call goes to bluetoothAim whatever the current state is.
            bluetoothAim.Disconnect();
        }

        public BluetoothStatusEnum GetBluetoothStatus()
        {
            // This and the getters below read fields kept on bluetoothAim and do not query the
            // device. Their values are whatever bluetoothAim last stored.
            return bluetoothAim.bluetoothStatus;
        }

        public bool IsBluetoothModuleInited()
        {
            return bluetoothAim.moduleInited;
        }

        /// <summary>
        /// 获取枪的mac地址
        /// </summary>
        /// <returns></returns>
        public string GetMacAddress()
        {
            return bluetoothAim.macAddress;
        }
        /// <summary>
        /// 获取枪的版本号
        /// </summary>
        /// <returns></returns>
        public string GetDeviceVersion()
        {
            return bluetoothAim.deviceVersion;
        }
        /// <summary>
        /// 获取枪的电量
        /// </summary>
        /// <returns></returns>
        public int GetBattery()
        {
            return bluetoothAim.battery;
        }

        /// <summary>
        /// 测试类函数，用于修改默认设备过滤名称为指定名称
        /// </summary>
        /// <param name="deviceName"></param>
        public void SetTargetDeviceName(string deviceName)
        {
            // Writes straight into bluetoothAim.deviceConfig, with no status check, unlike
            // UseCompanionDeviceManager.
            bluetoothAim.deviceConfig.deviceName = deviceName;
        }

        #region Sensor

        public bool StartRotationSensor()
        {
            // Each sensor method returns bluetoothAim's request result unchanged.
            return bluetoothAim.RequestOpen9Axis();
        }

        public bool StopRotationSensor()
        {
            return bluetoothAim.RequestClose9Axis();
        }

        public bool StartShootingSensor()
        {
            return bluetoothAim.RequestOpenInfrared();
        }

        public bool StopShootingSensor()
        {
            return bluetoothAim.RequestCloseInfrared();
        }

        #endregion

        #region Calibration

        public void StartGyrCalibration()
        {
            // Calibration calls go to aimHandler, not bluetoothAim. Progress and completion are
            // read back from it through the methods below.
            aimHandler.StartGyrCalibration();
        }

        public void StopGyrCalibration()
        {
            aimHandler.StopGyrCalibration();
        }

        public bool IsGyrCalibrating()
        {
            return aimHandler.IsGyrCalibrating();
        }

        public float GetGyrProgress()
        {
            return aimHandler.GetGyrProgress();
        }


        public bool IsGyrCompleted()
        {
            return aimHandler.IsGyrCompleted();
        }


        public void StartMagCalibration()
        {
            aimHandler.StartMagCalibration();
        }

        public bool IsMagCompleted()
        {
            return aimHandler.IsMagCompleted();
        }


        public void ResetAim()
        {
            // Resets through aimHandler.DoIdentity. ResetSixAxisIdentity instead resets through
            // bluetoothAim.ResetSixAxisFusion, a separate path.
            aimHandler.DoIdentity();
        }

        #endregion

        #endregion


        #region Internal Interface

        /// <summary>
        /// The SDK components call these Invoke methods. Each wraps the raise in try/catch, so an
        /// exception from a subscriber is logged with Debug.LogError instead of unwinding into the
        /// reporting component. That logging happens whatever ValsaNiaLogger.isDebug is set to.
        /// Because the delegates are multicast, handlers after the one that threw are skipped for
        /// that raise.
        /// </summary>
        internal void InvokeOnBluetoothStatusChanged(BluetoothStatusEnum oldStatus, BluetoothStatusEnum newStatus)
        {
            try
            {
                // With no subscribers the null-conditional call does nothing.
                OnBluetoothStatusChanged?.Invoke(oldStatus, newStatus);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnBluetoothError(BluetoothError error, string message)
        {
            try
            {
                OnBluetoothError?.Invoke(error, message);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnCMDState(CMD.CMDScanState state, string message)
        {
            try
            {
                OnCMDState?.Invoke(state, message);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnFunctionKeyPress()
        {
            try
            {
                OnFunctionKeyPress?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }


        internal void InvokeOnFunctionKeyLongPress()
        {
            try
            {
                OnFunctionKeyLongPress?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnRotationUpdate(Quaternion rotation)
        {
            // Rotation samples are dropped whenever the status is anything other than Connected,
            // for example while connecting or after a disconnect.
            if (bluetoothAim.bluetoothStatus != BluetoothStatusEnum.Connected)
                return;
            try
            {
                OnRotationUpdate?.Invoke(rotation);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnShooting(float speed)
        {
            try
            {
                OnShooting?.Invoke(speed);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnBluetoothModuleInited()
        {
            try
            {
                OnBluetoothModuleInited?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnBleDevice(BluetoothDeviceType bleDeviceType, BluetoothDeviceStatus gunStatusEnum)
        {
            try
            {
                OnBleDeviceState?.Invoke(bleDeviceType, gunStatusEnum);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal void InvokeOnDeviceAndSystemInfoEvent(ConnectPlatform connectPlatform, BluetoothDeviceType bleDeviceType)
        {
            try
            {
                OnDeviceAndSystemInfoEvent?.Invoke(connectPlatform, bleDeviceType);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        #endregion


        #region SixAxis

        /// <summary>
        /// 将当前的姿态校准为默认原点
        /// </summary>
        public void ResetSixAxisIdentity()
        {
            bluetoothAim.ResetSixAxisFusion();
        }

        public delegate void SixAxisRotationUpdateEvent(Vector3 eulerAngles);

        /// <summary>
        /// Declared here with the six-axis members. As an event, outside code can only add or
        /// remove handlers.
        /// </summary>
        public event SixAxisRotationUpdateEvent OnSixAxisRotationUpdate;

        internal void InvokeOnSixAxisRotationUpdate(Vector3 eulerAngles)
        {
            // Uses the same Connected gate as InvokeOnRotationUpdate, so both orientation feeds
            // stop together once the status leaves Connected.
            if (bluetoothAim.bluetoothStatus != BluetoothStatusEnum.Connected)
                return;

            try
            {
                OnSixAxisRotationUpdate?.Invoke(eulerAngles);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        #endregion
    }
}
