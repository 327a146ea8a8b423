/// <summary>
/// Page of DeviceCalibrateView: the guide through all calibrations, or the gyro or magnetometer
/// page alone.
/// </summary>
public enum DeviceCalibrateItem
{
    Guide,
    Gyr,
    Mag,
}
