using System.Collections.Generic;

/// <summary>
/// The last good 9-axis calibration record of each device (by MAC), and whether its calibration
/// is currently marked as done, so a cancelled magnetometer calibration can fall back to it.
/// </summary>
public static class Axis9CalibrateRecord
{
    private static readonly Dictionary<string, string> records = new Dictionary<string, string>();
    private static readonly Dictionary<string, bool> okRecords = new Dictionary<string, bool>();

    public static void CacheCalibrateRecord(string mac, string record)
    {
        records[mac] = record;
    }

    public static void SetCalibrateOkRecord(string mac, bool ok)
    {
        okRecords[mac] = ok;
    }

    /// <summary>
    /// Hands the cached record of the device back to the aim handler; without one nothing
    /// changes.
    /// </summary>
    public static void ResumeCalibrateRecord(string mac)
    {
        if (mac != null && records.TryGetValue(mac, out var record) && !string.IsNullOrEmpty(record))
        {
            AimHandler.ins?.ResumeCalibrateRecord(record);
        }
    }
}
