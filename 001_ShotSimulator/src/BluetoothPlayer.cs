/// <summary>
/// Player slot of a BLE device; the value is the id of its AimDeviceInfo.
/// </summary>
public enum BluetoothPlayer
{
    FIRST_PLAYER = 0,
    SECOND_PLAYER = 1
}
