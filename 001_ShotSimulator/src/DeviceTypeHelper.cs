using UnityEngine;

/// <summary>
/// Tells the kind of device the app runs on, for layouts and camera settings per device.
/// </summary>
public static class DeviceTypeHelper
{
    public enum DeviceType
    {
        PC,
        Phone,
        Pad,
        iPhone,
        iPad
    }

    /// <summary>
    /// iOS devices by model name; Android devices by screen diagonal (7 inches and more is a pad).
    /// </summary>
    public static DeviceType DetectDeviceType()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return SystemInfo.deviceModel.Contains("iPad") ? DeviceType.iPad : DeviceType.iPhone;
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            float dpi = Screen.dpi > 0 ? Screen.dpi : 160f;
            float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / dpi;
            return inches >= 7f ? DeviceType.Pad : DeviceType.Phone;
        }
        return DeviceType.PC;
    }
}
