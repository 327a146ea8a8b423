namespace BelraLio
{
    /// <summary>
    /// 设备连接平台枚举
    /// </summary>
    public enum ConnectPlatform
    {
        NONE,           // 无连接平台
        PHONE,          // 手机连接
        PC,             // PC客户端连接
        VR,             // VR设备连接
        AndroidConnectPlatform, // 安卓手机连接
        IPhoneConnectPlatform   // 苹果手机连接
    }

    /// <summary>
    /// 标定数据存储模式
    /// </summary>
    public enum CalibrateDataStorageMode
    {
        Local,          // 本地存储
        Remote          // 远程存储（设备内部）
    }
}
