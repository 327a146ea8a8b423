using UnityEngine;

namespace BelraLio
{
    /// <summary>
    /// Reads the SDK device's non-IMU packets and raises them on the helper: '[' shot
    /// [0x5B, id, t1, t2, sum], '\' magazine [0x5C, 0|1], '`' chamber [0x60, 0|1] and '^' device
    /// info [0x5E, type, platform]. The packet layout is the one the app's ShootCheck reads;
    /// ShootCheck itself drives the first player's games, so it cannot serve a second device.
    /// </summary>
    public class ShootChecker_SDK : MonoBehaviour
    {
        public ValsaNiaHelper valsaNiaHelper;

        /// <summary>
        /// Set by the '^' packet: 1 HOUYI Pro, 2 ARTEMIS Pro, 3 Pistol M9 (the app's AimHandler reads
        /// the same byte the same way).
        /// </summary>
        BluetoothDeviceType deviceType = BluetoothDeviceType.NONE;
        int lastShotId = -1;
        float lastShotTime;

        internal void OnDataReceived(byte[] bytes)
        {
            switch (bytes[0])
            {
                case (byte)'[':
                    // A packet repeated by the link carries the same id and is dropped.
                    if (bytes[1] == lastShotId && Time.time - lastShotTime < 0.1f) return;
                    lastShotId = bytes[1];
                    lastShotTime = Time.time;
                    // The two time slots count 0.1 ms each; the arrow passes the 5 cm between the
                    // device's two gates in their sum, so the speed is in m/s.
                    float ms = (bytes[2] + bytes[3]) * 0.1f;
                    valsaNiaHelper.InvokeOnShooting(0.05f / (ms / 1000));
                    break;
                case (byte)'\\':
                    valsaNiaHelper.InvokeOnBleDevice(deviceType, bytes[1] == 1 ? BluetoothDeviceStatus.MagazineLoading : BluetoothDeviceStatus.MagazineSeparation);
                    break;
                case (byte)'`':
                    valsaNiaHelper.InvokeOnBleDevice(deviceType, bytes[1] == 1 ? BluetoothDeviceStatus.Chambered : BluetoothDeviceStatus.ChamberEmpty);
                    break;
                case (byte)'^':
                    deviceType = bytes[1] == 1 ? BluetoothDeviceType.HOUYIPro : bytes[1] == 2 ? BluetoothDeviceType.ARTEMISPro : bytes[1] == 3 ? BluetoothDeviceType.PistolM9 : BluetoothDeviceType.NONE;
                    ConnectPlatform platform = bytes[2] == 1 ? ConnectPlatform.AndroidConnectPlatform : bytes[2] == 2 ? ConnectPlatform.IPhoneConnectPlatform : bytes[2] == 3 ? ConnectPlatform.PC : ConnectPlatform.NONE;
                    valsaNiaHelper.InvokeOnDeviceAndSystemInfoEvent(platform, deviceType);
                    break;
            }
        }
    }
}
