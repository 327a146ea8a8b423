/*
 * Location plugin entry points that do nothing; starting updates always reports false.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地理位置插件
/// </summary>
public class LocationPluginInterface
{
    public static bool StartUpdatingLocation(System.IntPtr resultHandler)
    {
        return false;
    }

    public static void StopUpdatingLocation()
    {
    }
}
