/// <summary>
/// Link state of the first player's device (the second player's uses BelraLio.BluetoothStatusEnum).
/// Connect is the idle state a cancelled attempt returns to.
/// </summary>
public enum BluetoothStatusEnum
{
    Default,
    Connecting,
    ConnectSuccess,
    ConnectFail,
    Connect
}
