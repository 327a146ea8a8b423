/*
 * Holds app-wide static settings: app names, language area, calibration times, precision values,
 * release flags and the server address. Most values are fixed constants or getters that return a
 * constant, so the branches that depend on them are chosen once. AppLanguage goes through AppArea
 * and the language key table. gateServerURL goes through an environment setting, serverType and
 * serverIndex, and serverIndex comes from AppArea in turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonConfig
{
    public static readonly string[] AppNames = new string[] { "ELBETEC Pro 运动", "WONDER FITTER Pro", "ELBETEC PRO B" };

    //9轴定标 -->需要显示姿态定标菜单
    public static readonly string[] AppNames9Axis = new string[] { "ELBETEC 运动", "ELBETEC" };

    //app支持的语言区
    public static int AppArea
    {
        get
        {
            // Always 1, so AppLanguage always takes the key lookup branch and serverIndex is
            // always 1.
            return 1;//写死了
        }
    }


    //默认日本
    public static string startLanguageKey = "Japanese";

    /// <summary>
    /// Unknown keys fall back to the English value, so any key gives 1 or 2; e.g. "Japanese" gives
    /// 2 and "French" gives 1.
    /// </summary>
    public static int GetLanguageByKey(string key)
    {
        int value = 0;
        if (!areaKey.TryGetValue(key, out value))
        {
            return areaKey["English"];
        }
        else
        {
            return value;
        }
    }

    /// <summary>
    /// Maps language keys to the numbers returned by GetLanguageByKey and AppLanguage.
    /// </summary>
    private static Dictionary<string, int> areaKey = new Dictionary<string, int>
    {
        { "English",   1},//1---单色-->英语-->美服九宫格     
        { "Japanese",  2},//2---单色-->日语---美服方块
    };

    //语言条(IOS)
    public static bool iosTaoKe = false;

    //app语种
    public static int AppLanguage//中文 日语 英语
    {
        get
        {
            // With AppArea fixed at 1 and startLanguageKey "Japanese", this returns 2 unless
            // startLanguageKey is changed at runtime.
            return AppArea == 0 ? 0 : GetLanguageByKey(CommonConfig.startLanguageKey);
        }
    }

    //旧-->从服务器拿美服 切换语言按钮 default ？
    /// <summary>中文版本切换语言按钮打开，美服版本关闭</summary>
    public static bool banLanguageChangeSwitch
    {
        get
        {
            return false;
        }
    }

    //绑定蓝牙设备需要关联app账号(无废弃)
    /// <summary>正常绑定设备都需要关联账号（美服版本这个关闭）</summary>
    public static bool banBindRelateAccount
    {
        get
        {
            return false;
        }
    }

    //校准时间  10 10 中英日相同
    /// <summary>校准时间（弓） </summary>
    public static float calibrationTimeArchery { get; } = 10;
    /// <summary>校准时间（枪）</summary>
    public static float calibrationTimeGun { get; } = 10;

    //包体版本号(固定的都是false)
    /// <summary>是不是正式版本？ **服务器参数读写** </summary>
    public static bool ReleaseVersion2 = true;//True
    /// <summary>是不是新版体验服？ **服务器参数读写** </summary>
    public static bool SpecialVersion1 = true;
    /// <summary>是不是进审核状态？ **服务器参数读写** </summary>
    public static bool needToExamine = false;
    /// <summary>正式发布版 **默认true** 没啥用了</summary>
    public static bool isReleaseVersion = false;


    //枚举下落速度精度      1
    /// <summary>枚举精度（数值）  **rings** **枚举配置和试射次数决定** </summary>
    public static int devicePlan = 3;
    /// <summary>枚举精度（颜色）  **rings** </summary>
    public static readonly int ringsPrecision = 1;
    /// <summary>枚举精度（速度）  **箭的速度** </summary>
    public static readonly int arrowSpeedPrecision = 1;


    /// <summary>箭的重量（抛箭游戏计算时用，97.5+4.5_重处理）***重量和包体版本号有关 </summary>
    public static float arrowWeight = 75;


    //=======================================================源代码(无作用)
    private static CommonConfig.ServerType serverType = CommonConfig.ServerType.Produce;
    /// <summary>
    /// 事务服务器
    /// </summary>
    public static string businessServerWsURL = null;
    /// <summary>
    /// 游戏服务器
    /// </summary>
    public static string gamePKServerWsURL = null;
    /// <summary>更新配置的网址</summary>
    public readonly static string BelraLioURL = "http://203.0.113.10/ValsaNiaBusinessServer";
    /// <summary>
    /// Chooses which branch gateServerURL uses; LocalTest has no branch of its own and falls
    /// through to the last address.
    /// </summary>
    public enum ServerType
    {
        LocalTest,
        Produce,
        Test
    }


    //服务器地址
    public static string gateServerURL
    {
        // When the variable is unset, GetEnvironmentVariable returns null, the type pattern fails
        // and the serverType branches decide.
        get
        {
            // The setting GAME_SERVER_URL (e.g. http://127.0.0.1:11432, the stand-in server) comes first.
            if (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") is string url) return url + "/ValsaNiaBusinessServer";
            // serverType is Produce and serverIndex is always 1, so this path returns the second
            // production address.
            if (CommonConfig.serverType == CommonConfig.ServerType.Produce)
            {
                if (CommonConfig.serverIndex == 0)
                {   //海外-中文？
                    return "https://www.server-one.example/ValsaNiaBusinessServer";
                }
                else if (CommonConfig.serverIndex == 1)
                {   //海外-英语？
                    return "https://www.server-two.example/ValsaNiaBusinessServer";
                }
            }
            else if (CommonConfig.serverType == CommonConfig.ServerType.Test)
            {
                return "http://203.0.113.20:11432/ValsaNiaBusinessServer";
            }
            // Reached for LocalTest, and for Produce whenever serverIndex is neither 0 nor 1.
            return "http://192.168.0.105:11432/ValsaNiaBusinessServer";
        }
    }
    public static int serverIndex
    {
        get
        {
            return CommonConfig.AppArea;
        }
    }

    /// <summary>
    /// 独立运行模式 飞机APP不同  获取服务器配置信息(固定false)
    /// </summary>
    public static bool StandaloneMode { get; } = false;

    /// <summary>使用退币机(固定false)</summary>
    public static bool EnableDecryption = false;

    /// <summary>
    /// 飞机APP 自定义跳转加密解密（飞机APP）(固定false)
    /// </summary>
    public static bool bInfraredApp { get; } = false;

    //飞机APP 获取服务器配置信息(固定false)
    public static bool bHideInfraredDemoBtnSee { get; } = false;

    public static OperatingPlatform OP { get; } = OperatingPlatform.C;//运营公司

    //飞机app(固定false) 投币
    public static bool bSupportCoin { get; } = false;

    public static bool bDisableBluetooth { get; } = false;

    //带小屏端的app(固定true)  跳转到飞机app
    public static bool bInfraredURL { get; } = true;//飞机？

    //飞机app(固定true)  待定？
    public static bool bDisplayTwoPlayerGames { get; } = true;

    //使用退币机 飞机app 运营公司为B？？？
    public static bool StandaloneModeOrPlatformB
    {
        get
        {
            // StandaloneMode and bSupportCoin are both fixed false, so this is always false
            // whatever OP is.
            return CommonConfig.StandaloneMode && CommonConfig.OP == OperatingPlatform.B && CommonConfig.bSupportCoin;
        }
    }


    //使用命令行启动(固定false)？
    public static bool bUseCMD { get; } = false;

    //是否保存debug日志(false固定)
    public static bool bCaptureLog { get; } = false;
}
