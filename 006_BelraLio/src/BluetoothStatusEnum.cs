namespace BelraLio
{
    /// <summary>
    /// 蓝牙状态
    /// </summary>
    public enum BluetoothStatusEnum
    {
        None,
        Connecting,
        Connected
    }

    /// <summary>
    /// 蓝牙设备状态
    /// </summary>
    public enum BluetoothDeviceStatus
    {
        None = 0,
        MagazineSeparation,  // 弹匣仓分离
        MagazineLoading,     // 装弹状态
        Chambered,           // 上膛状态
        ChamberEmpty,        // 空仓状态
        Connected            // 蓝牙已连接（游戏开局按已装弹处理）
    }

    /// <summary>
    /// 蓝牙连接错误
    /// </summary>
    public enum BluetoothError
    {
        Unknown,
        BluetoothNotEnabled,
        LocationPermissionNotGranted,
        ScanPermissionNotGranted,
        ScanNotFoundTargetDevice,
        MacAddressAndDeviceMismatch
    }
}
