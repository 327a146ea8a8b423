using System;
using UnityEngine;

namespace BelraLio
{
    /// <summary>
    /// One BLE link on Windows. The owner sets the On* callbacks; BleWinHelper.RegisterTo (the SDK's
    /// or the app's) fills Connect, Disconnect, Write and WriteByte.
    /// </summary>
    public class BluetoothWindows
    {
        public Func<bool> Connect;
        public Func<bool> Disconnect;
        public Func<string, bool> Write;
        public Func<byte[], bool> WriteByte;

        /// <summary>
        /// True when the scan picked a device (not yet connected).
        /// </summary>
        public Action<bool> OnScanEnded;
        public Action OnConnected;
        public Action OnConnectionFailed;

        /// <summary>
        /// (device id, notify packet) of the connected device.
        /// </summary>
        public Action<string, byte[]> OnCharacteristicChanged;

        public static bool IsWindows()
        {
            return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
        }
    }
}
