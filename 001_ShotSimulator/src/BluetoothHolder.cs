using UnityEngine;

/// <summary>
/// Keeps the device side of the app alive across scenes: the BLE manager, the aim handler and the
/// shot checker live on one object that is built once, on the first Home.
/// </summary>
public class BluetoothHolder : MonoBehaviour
{
    private static BluetoothHolder ins;

    public static void Init()
    {
        if (ins)
        {
            return;
        }
        GameObject go = new GameObject(nameof(BluetoothHolder));
        DontDestroyOnLoad(go);
        ins = go.AddComponent<BluetoothHolder>();
        go.AddComponent<BluetoothAim>();
        // AimHandler sets ins in its Start, a frame late for the Home views that start now (the challenge list
        // asks it at once), so it is set here as well.
        AimHandler.ins = go.AddComponent<AimHandler>();
        go.AddComponent<ShootCheck>();
    }
}
