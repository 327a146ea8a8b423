namespace BelraLio
{
    /// <summary>
    /// 表示ValsaNia设备的类型
    /// </summary>
    public enum BluetoothDeviceType
    {
        /// <summary>
        /// 未识别设备
        /// </summary>
        NONE = -1,

        /// <summary>
        /// 后羿一代 (Houyi Pro)
        /// </summary>
        HOUYIPro,

        /// <summary>
        /// 阿耳忒弥斯一代 (ARTEMIS Pro)
        /// </summary>
        ARTEMISPro,

        /// <summary>
        /// 手枪一代
        /// </summary>
        Pistol1,

        /// <summary>
        /// M9手枪
        /// </summary>
        PistolM9,

        /// <summary>
        /// 阿波罗 (Apollo)
        /// </summary>
        APOLLO,

        /// <summary>
        /// M17手枪
        /// </summary>
        PistolM17,

        /// <summary>
        /// M416步枪
        /// </summary>
        RifleM416,

        /// <summary>
        /// G19手枪（与M9同一模型）
        /// </summary>
        G19,

        // 设备信息包 '^' 第二字节给出的工程类型：1 弓、2 箭、3 SB、4 开发盒、5 枪、6 猎鸭
        Project_Bow,
        Project_Arrow,
        Project_SB,
        Development_Box_Change_Cap,
        Project_Gun,
        Project_Duck
    }
}
