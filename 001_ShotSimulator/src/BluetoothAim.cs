using System;
using BelraLio;
using UnityEngine;
using VelnoVel;

/// <summary>
/// The app's BLE manager (a persistent singleton). The first player's bow or gun is linked through
/// BelraLio_BleWinHelper.BleWinHelper; its notify packets go to BluetoothDispatcher.aim
/// (AimHandler). The second player's device runs through its own ValsaNiaHelper. It keeps the
/// link state, MAC, battery and device type, and raises the device and system-info events that
/// ShootCheck reports.
/// </summary>
public class BluetoothAim : MonoBehaviour
{
    public static BluetoothAim ins;

    public BluetoothStatusEnum status = BluetoothStatusEnum.Default;

    /// <summary>
    /// Set to stop the first player's connect attempt in progress.
    /// </summary>
    public bool connectCanceled;

    /// <summary>
    /// Set when the second player's attempt was cancelled: HomeViewConnectBLE then leaves that
    /// device alone until it is connected by hand.
    /// </summary>
    public bool bNoNeedToReconnect;

    /// <summary>
    /// Set for guns, whose BLE data the device sends encrypted. Nothing in the checkout shows the
    /// cipher, so the flag is kept and the packets are passed on as received.
    /// </summary>
    public bool NeedDecryption;

    /// <summary>
    /// Whether the first player's device has sent data since it connected, and when it started
    /// (milliseconds, TimeUtils.GetTimestamp); battery polls wait 5 s after that.
    /// </summary>
    public bool hasData;
    public long hasDataTime;

    /// <summary>
    /// MAC of the first player's connected device; null until its first packet.
    /// </summary>
    public string curMac;

    /// <summary>
    /// The second player's gyroscope calibration in percent.
    /// </summary>
    public int valsaNiaHelper2_Progress;

    /// <summary>
    /// Asked before every DoConnect; when any handler returns true the connect is skipped.
    /// </summary>
    public Func<bool> action_DoConnectInterceptor;

    public ValsaNiaHelper.BleDeviceEvent OnBleDeviceState;

    public ValsaNiaHelper.DeviceAndSystemInfoEvent OnDeviceAndSystemInfoEvent;

    BluetoothPlayer blePlayer = BluetoothPlayer.FIRST_PLAYER;
    BluetoothWindows bluetoothWindows;
    BluetoothStatusEnum cancelStatus = BluetoothStatusEnum.Connect;
    ValsaNiaHelper valsaNiaHelper2P;
    bool reconnect2PPending;

    void Awake()
    {
        if (ins)
        {
            Destroy(gameObject);
            return;
        }
        ins = this;
        DontDestroyOnLoad(gameObject);
        if (BluetoothWindows.IsWindows())
        {
            bluetoothWindows = new BluetoothWindows
            {
                OnConnected = OnConnected,
                OnConnectionFailed = () => SetDisconnected(BluetoothStatusEnum.ConnectFail),
                OnCharacteristicChanged = OnDataReceived
            };
            BelraLio_BleWinHelper.BleWinHelper.RegisterTo(gameObject, bluetoothWindows, "1P");
        }
    }

    void Update()
    {
        // A cancel waits while the link is subscribing, because the helper refuses to disconnect then.
        if (connectCanceled && status == BluetoothStatusEnum.Connecting && bluetoothWindows.Disconnect())
        {
            SetDisconnected(cancelStatus);
        }
        if (reconnect2PPending && status != BluetoothStatusEnum.Connecting)
        {
            reconnect2PPending = false;
            DoConnect2P();
        }
        valsaNiaHelper2_Progress = valsaNiaHelper2P ? (int)valsaNiaHelper2P.GetGyrProgress() : 0;
    }

    #region First player

    /// <summary>
    /// Connects the first player's device, or disconnects it when it is connected.
    /// </summary>
    public void DoConnect()
    {
        if (action_DoConnectInterceptor != null)
        {
            bool intercepted = false;
            foreach (Func<bool> interceptor in action_DoConnectInterceptor.GetInvocationList())
                intercepted |= interceptor();
            if (intercepted) return;
        }
        if (status == BluetoothStatusEnum.ConnectSuccess)
        {
            bluetoothWindows.Disconnect();
            SetDisconnected(BluetoothStatusEnum.Connect);
            return;
        }
        if (status == BluetoothStatusEnum.Connecting) return;
        connectCanceled = false;
        cancelStatus = BluetoothStatusEnum.Connect;
        if (bluetoothWindows == null)
        {
            Debug.LogWarning("BluetoothAim: no BLE link on " + Application.platform);
            status = BluetoothStatusEnum.ConnectFail;
            return;
        }
        status = bluetoothWindows.Connect() ? BluetoothStatusEnum.Connecting : BluetoothStatusEnum.ConnectFail;
    }

    /// <summary>
    /// On entering Home: reconnects each player's bonded device that is not linked, the second
    /// once the first has finished connecting (both share the one BLE scanner).
    /// </summary>
    public void HomeViewConnectBLE()
    {
        AimHandler.ins.OnGetAimDeviceInfos();
        AimDeviceInfo first = AimHandler.ins.aimDeviceInfos.arry.Find(info => info.id == (int)BluetoothPlayer.FIRST_PLAYER);
        if (IsBonded(first) && (status == BluetoothStatusEnum.Default || status == BluetoothStatusEnum.Connect || status == BluetoothStatusEnum.ConnectFail))
        {
            AimHandler.ins.SetAimDeviceSelectIndex(first.id);
            AimHandler.ins.onCreateAimDeviceInfoById();
            DoConnect();
        }
        AimDeviceInfo second = AimHandler.ins.aimDeviceInfos.arry.Find(info => info.id == (int)BluetoothPlayer.SECOND_PLAYER);
        reconnect2PPending = IsBonded(second) && !bNoNeedToReconnect
            && (!valsaNiaHelper2P || valsaNiaHelper2P.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.None);
    }

    static bool IsBonded(AimDeviceInfo info)
    {
        return info != null && info.type != -1 && info.bInitMac;
    }

    /// <summary>
    /// Stops every connect attempt in progress; the first player's state becomes cancelStatus.
    /// </summary>
    public void onCancelAllConnecting(BluetoothStatusEnum cancelStatus)
    {
        if (status == BluetoothStatusEnum.Connecting)
        {
            this.cancelStatus = cancelStatus;
            connectCanceled = true;
        }
        reconnect2PPending = false;
        if (valsaNiaHelper2P && valsaNiaHelper2P.GetBluetoothStatus() == BelraLio.BluetoothStatusEnum.Connecting)
        {
            bNoNeedToReconnect = true;
            valsaNiaHelper2P.Disconnect();
        }
    }

    void OnConnected()
    {
        if (connectCanceled)
        {
            bluetoothWindows.Disconnect();
            SetDisconnected(cancelStatus);
            return;
        }
        status = BluetoothStatusEnum.ConnectSuccess;
    }

    void SetDisconnected(BluetoothStatusEnum newStatus)
    {
        status = newStatus;
        connectCanceled = false;
        hasData = false;
        curMac = null;
    }

    /// <summary>
    /// The first packet binds the device: its MAC goes to the first player's record and to the
    /// user, whose calibration record UserComp then fetches.
    /// </summary>
    void OnDataReceived(string deviceId, byte[] bytes)
    {
        if (!hasData)
        {
            hasData = true;
            hasDataTime = TimeUtils.GetTimestamp();
            // A WinRT device id ends in the MAC, e.g. "Nds0-60553266FD32".
            curMac = deviceId.Substring(deviceId.LastIndexOf('-') + 1);
            AimDeviceInfo info = AimHandler.ins.GetAimDeviceInfo(BluetoothPlayer.FIRST_PLAYER);
            if (info != null && !info.bInitMac)
            {
                info.setInitMac(curMac);
                AimHandler.ins.OnSaveAimDeviceInfos();
            }
            LoginMgr.myUserInfo.mac = curMac;
            if (UserPlayer.ins != null) Singleton<UserComp>.Instance.saveMac();
        }
        BluetoothDispatcher.aim?.Invoke(bytes);
    }

    public void RequestBattery()
    {
        if (status == BluetoothStatusEnum.ConnectSuccess) bluetoothWindows.Write(DeviceConfig.CmdBattery);
    }

    /// <summary>
    /// Asks the first player's device for its type and platform; the answer arrives as an
    /// OnDeviceAndSystemInfoEvent (through ShootCheck).
    /// </summary>
    public void GetDeviceAndSystemInfoEvent()
    {
        if (status == BluetoothStatusEnum.ConnectSuccess) bluetoothWindows.Write(DeviceConfig.CmdDeviceInfo);
    }

    AimDeviceType? MainDeviceType()
    {
        AimDeviceInfo info = AimHandler.ins ? AimHandler.ins.aimDeviceInfos.arry.Find(i => i.id == (int)BluetoothPlayer.FIRST_PLAYER) : null;
        return info == null || info.type == -1 ? (AimDeviceType?)null : (AimDeviceType)info.type;
    }

    /// <summary>
    /// Whether the first player's device is an infrared model (the Pro bows and the guns).
    /// </summary>
    public bool isMainConnectToInfraredDevice()
    {
        AimDeviceType? type = MainDeviceType();
        return type == AimDeviceType.HOUYIPRO || type == AimDeviceType.ARTEMISPRO || isMainConnectToGun();
    }

    public bool isMainConnectToGun()
    {
        return isMainConnectToGunType().Item1;
    }

    public (bool, AimDeviceType) isMainConnectToGunType()
    {
        AimDeviceType type = MainDeviceType() ?? AimDeviceType.N_NULL;
        return (type == AimDeviceType.Gun || type == AimDeviceType.PistolM17 || type == AimDeviceType.RifleM416, type);
    }

    public void InvokeOnBleDevice(BluetoothDeviceType bleDeviceType, BluetoothDeviceStatus gunStatusEnum)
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

    public void InvokeOnDeviceAndSystemInfoEvent(ConnectPlatform connectPlatform, BluetoothDeviceType bleDeviceType)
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

    /// <summary>
    /// PlayerPrefs key marking the infrared guide as done, per user and device model.
    /// </summary>
    public string GetInfraredGuiderKey()
    {
        return GetInfraredGuiderKey(MainDeviceType() ?? AimDeviceType.N_NULL);
    }

    string GetInfraredGuiderKey(AimDeviceType type)
    {
        return "infrared-guider-" + LoginMgr.myUserInfo.id + "-" + type;
    }

    /// <summary>
    /// Forgets the finished infrared guide of every model, so each shows again.
    /// </summary>
    public void ClearAllInfraredGuider()
    {
        foreach (AimDeviceType type in Enum.GetValues(typeof(AimDeviceType)))
            PlayerPrefs.DeleteKey(GetInfraredGuiderKey(type));
    }

    #endregion

    #region Player slot

    /// <summary>
    /// The player slot the device screens are working on.
    /// </summary>
    public void setBLEPlayer(BluetoothPlayer player)
    {
        blePlayer = player;
    }

    public BluetoothPlayer getBLEPlayer()
    {
        return blePlayer;
    }

    #endregion

    #region Second player

    /// <summary>
    /// Null until the second player's device is first connected.
    /// </summary>
    public ValsaNiaHelper getValsaNiaHelper2P()
    {
        return valsaNiaHelper2P;
    }

    /// <summary>
    /// Connects the second player's device, or disconnects it when it is connected.
    /// </summary>
    public void DoConnect2P()
    {
        if (!valsaNiaHelper2P)
        {
            valsaNiaHelper2P = ValsaNiaHelper.NewInstance();
            valsaNiaHelper2P.OnBluetoothModuleInited += Bind2P;
            valsaNiaHelper2P.OnShooting += OnShooting2P;
        }
        BelraLio.BluetoothStatusEnum status2P = valsaNiaHelper2P.GetBluetoothStatus();
        if (status2P == BelraLio.BluetoothStatusEnum.Connected)
        {
            valsaNiaHelper2P.Disconnect();
        }
        else if (status2P == BelraLio.BluetoothStatusEnum.None)
        {
            bNoNeedToReconnect = false;
            valsaNiaHelper2P.Connect(LoginMgr.myUserInfo.id.ToString(), (int)BluetoothPlayer.SECOND_PLAYER);
        }
    }

    /// <summary>
    /// Binds the second player's record to the device that has just sent its first packet.
    /// </summary>
    void Bind2P()
    {
        AimDeviceInfo info = AimHandler.ins.GetAimDeviceInfo(BluetoothPlayer.SECOND_PLAYER);
        if (info == null || info.bInitMac) return;
        info.setInitMac(valsaNiaHelper2P.GetMacAddress());
        AimHandler.ins.OnSaveAimDeviceInfos();
    }

    /// <summary>
    /// The second player's shot goes to the double-player game that is running.
    /// </summary>
    void OnShooting2P(float speed)
    {
        if (WildAttack.ValsaNiaController.Instance)
            WildAttack.ValsaNiaController.Instance.OnShooting2P(speed);
        else if (GameController.ins && GameController.ins.GetArmBowDoublePlayer(PlayerType.SecondPlayer) != null)
            GameController.ins.GetArmBowDoublePlayer(PlayerType.SecondPlayer).ADS_fire(true, speed);
    }

    public int get2PBattery()
    {
        return valsaNiaHelper2P ? valsaNiaHelper2P.GetBattery() : 0;
    }

    /// <summary>
    /// Starts the second player's gyroscope calibration, or stops it when it runs.
    /// </summary>
    public void OnCalibrateGyr2P()
    {
        if (valsaNiaHelper2P.IsGyrCalibrating())
            valsaNiaHelper2P.StopGyrCalibration();
        else
            valsaNiaHelper2P.StartGyrCalibration();
    }

    public void OnCalibrateMag2P()
    {
        valsaNiaHelper2P.StartMagCalibration();
    }

    #endregion
}
