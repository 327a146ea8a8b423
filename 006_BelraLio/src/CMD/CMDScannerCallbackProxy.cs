/*
 * Implements the Java CMDScannerCallback interface so scan results from the proxy activity reach
 * CMDManager's handlers; Java calls these methods by name.
 */
using System;
using UnityEngine;

namespace BelraLio.CMD
{
    public class CMDScannerCallbackProxy : AndroidJavaProxy
    {
        public Action<string, string> OnDeviceFoundEvent;
        public Action<CMDScanState, string> OnScanFailedEvent;

        public CMDScannerCallbackProxy() : base("com.ble.mycdmmanager.CMDScannerCallback") { }

        void onDeviceFound(string name, string address)
        {
            OnDeviceFoundEvent?.Invoke(name, address);
        }

        void onScanFailed(AndroidJavaObject state, string error)
        {
            // Reads the integer code field of the Java state object and casts it to CMDScanState
            // without checking its range.
            int errorCode = state.Get<int>("code");
            CMDScanState scanState = (CMDScanState)errorCode;
            OnScanFailedEvent?.Invoke(scanState, error);
        }
    }
}
