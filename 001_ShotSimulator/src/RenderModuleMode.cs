/// <summary>
/// How RenderModuleCamera shows the device model: held still for the gyro calibration, or turning
/// for the 9-axis (magnetometer) calibration.
/// </summary>
public enum RenderModuleMode
{
    forCalibrateGyr,
    forCalibrate9Axis,
}
