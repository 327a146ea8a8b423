using System;

/// <summary>
/// Route of the aim device's notify packets: BluetoothAim hands each packet to aim (AimHandler sets
/// it to its OnDataReceived).
/// </summary>
public static class BluetoothDispatcher
{
    public static Action<byte[]> aim;
}
