using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device of an arcade or standalone set-up, chosen in the settings by name (UserSettings.
/// selectDevicesName) rather than found by pairing. Switching sets the first player's device type
/// and the home device mode (bow or gun) that goes with it.
/// </summary>
public class DevicesHolder
{
    private static DevicesHolder _ins;

    public static DevicesHolder ins
    {
        get
        {
            if (_ins == null)
            {
                _ins = new DevicesHolder();
            }
            return _ins;
        }
    }

    private static readonly Dictionary<string, AimDeviceType> DeviceTypesByName = new Dictionary<string, AimDeviceType>()
    {
        { "ARTEMIS Pro", AimDeviceType.ARTEMISPRO },
        { "Pistol M9", AimDeviceType.Gun },
        { "HOUYI Pro", AimDeviceType.HOUYIPRO },
        { "Pistol M17", AimDeviceType.PistolM17 },
        { "Rifle M416", AimDeviceType.RifleM416 },
    };

    /// <summary>
    /// Applies the device saved in the settings, if there is one.
    /// </summary>
    public static void Init()
    {
        if (DeviceTypesByName.TryGetValue(UserSettings.ins.selectDevicesName, out AimDeviceType type))
        {
            ins.SwitchDeviceByType(type);
        }
    }

    public void SwitchDeviceByType(AimDeviceType type)
    {
        bool isGun = type == AimDeviceType.Gun || type == AimDeviceType.PistolM17 || type == AimDeviceType.RifleM416;
        GlobalData.MyDeviceMode = isGun ? DeviceMode.Gun : DeviceMode.BaShou505;
        // The home top bar starts on the saved tab.
        PlayerPrefs.SetInt("DeviceModeKey", (int)GlobalData.MyDeviceMode);
        if (AimHandler.ins)
        {
            AimHandler.ins.SetAimDeviceSelectIndex(0);
            AimHandler.ins.onCreateAimDeviceInfoById();
            AimHandler.ins.SetAimDeviceType(type);
        }
    }
}
