using BelraLio;
using UnityEngine;

/// <summary>
/// Link to the legacy arrow sensor (an accelerometer that streams samples): it connects on start,
/// reports itself to ShootCheck when linked and hands every packet to ShootCheck.OnDataReceived,
/// which finds the shots in the stream. WriteData sends a command (e.g. "NA", normal transport).
/// </summary>
public class BluetoothShoot : MonoBehaviour
{
    public static BluetoothShoot ins;

    readonly BluetoothWindows link = new BluetoothWindows();

    void Awake()
    {
        ins = this;
        link.OnConnected = () => ShootCheck.ins.OnBluetoothReady(this);
        link.OnCharacteristicChanged = (deviceId, bytes) => ShootCheck.ins.OnDataReceived(bytes);
        BelraLio_BleWinHelper.BleWinHelper.RegisterTo(gameObject, link, "shoot");
    }

    void Start()
    {
        link.Connect();
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }

    public void WriteData(string data)
    {
        link.Write(data);
    }
}
