/// <summary>
/// The player's bow and arrows. name and detail are TextAutoLanguage text ids (e.g. 201000 "18磅反曲弓").
/// </summary>
public class DeviceMgr
{
    public static readonly DeviceMgr ins = new DeviceMgr();

    public class DeviceConfig
    {
        public int name;
        public int detail;

        public DeviceConfig(int name, int detail)
        {
            this.name = name;
            this.detail = detail;
        }
    }

    public class DeviceInfo
    {
        public DeviceConfig config;

        public DeviceInfo(DeviceConfig config)
        {
            this.config = config;
        }
    }

    /// <summary>
    /// The 18 lb recurve bow and the carbon arrow every player starts with.
    /// </summary>
    private readonly DeviceInfo _bow = new DeviceInfo(new DeviceConfig(201000, 211000));
    private readonly DeviceInfo _arrow = new DeviceInfo(new DeviceConfig(201002, 211002));

    public (DeviceInfo, DeviceInfo) GetCurrentBowArrowInfo()
    {
        return (_bow, _arrow);
    }
}
