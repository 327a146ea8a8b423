/*
 * ConnectFormType uses the companion-device manager when InitCMDManager has created one, or else
 * the Windows helper from CreateWindowBLE. Both links report through the same OnConnected,
 * OnConnectionFailed and OnDataReceived handlers. Every status change passes through SetStatus,
 * which raises the helper's event and, on None, clears module and battery state. Device records
 * are JSON lists in PlayerPrefs keyed by the tags string, and the first packet after connecting
 * bonds the current record to the MAC.
 */
using System.Linq;
using System.Text.RegularExpressions;
using BelraLio.CMD;
using UnityEngine;

namespace BelraLio
{
    /// <summary>
    /// The SDK's BLE link to one device: through BleWinHelper on Windows, or through the Android
    /// companion-device manager (CMDManager) when it is switched on. It keeps the link state, the
    /// device's MAC and battery and the per-user device records (bond MAC), and routes the notify
    /// packets: IMU frames to AimHandler_SDK, keys and battery here, the rest to ShootChecker_SDK.
    /// </summary>
    public class BluetoothAim_SDK : MonoBehaviour
    {
        public ValsaNiaHelper valsaNiaHelper;

        /// <summary>
        /// Name mode: '|'-separated whole names; empty means deviceConfig.deviceName.
        /// </summary>
        public string filters = "";
        public bool isConnectName = true;
        public string connectMacStr = "";
        public SensorAxisType sensorAxisType = SensorAxisType.NineAxisSensor;
        public bool isUseCompanionDeviceManager;
        public DeviceConfig deviceConfig = new DeviceConfig();
        public BluetoothStatusEnum bluetoothStatus = BluetoothStatusEnum.None;

        /// <summary>
        /// Set by the first packet of a connection, once the MAC is known.
        /// </summary>
        public bool moduleInited;
        public string macAddress;

        /// <summary>
        /// No packet in the checkout carries the firmware version, so nothing sets it.
        /// </summary>
        public string deviceVersion;
        public int battery;

        /// <summary>
        /// Seconds between battery requests while connected.
        /// </summary>
        const float BatteryRequestInterval = 5f;

        BluetoothWindows windowsBle;
        CMDManager cmdManager;
        string userTags;
        AimDeviceInfo aimDeviceInfo;
        float lastBatteryRequestTime;

        void Update()
        {
            // Real time keeps counting while Time.timeScale is 0. OnConnected resets the timer, so
            // the first battery request comes 5 s after connecting.
            if (bluetoothStatus == BluetoothStatusEnum.Connected && Time.realtimeSinceStartup - lastBatteryRequestTime >= BatteryRequestInterval)
            {
                lastBatteryRequestTime = Time.realtimeSinceStartup;
                Write(DeviceConfig.CmdBattery);
            }
        }

        public BluetoothWindows CreateWindowBLE()
        {
            windowsBle = new BluetoothWindows
            {
                OnConnected = OnConnected,
                OnConnectionFailed = OnConnectionFailed,
                OnScanEnded = found =>
                {
                    // A scan that ends without finding the device is reported as an error through
                    // the helper.
                    if (!found) valsaNiaHelper.InvokeOnBluetoothError(BluetoothError.ScanNotFoundTargetDevice, "扫描未找到目标设备");
                },
                OnCharacteristicChanged = (deviceId, bytes) =>
                {
                    // A WinRT device id ends in the MAC, e.g. "Nds0-60553266FD32".
                    if (string.IsNullOrEmpty(macAddress)) macAddress = deviceId.Substring(deviceId.LastIndexOf('-') + 1);
                    OnDataReceived(bytes);
                }
            };
            return windowsBle;
        }

        public void InitCMDManager()
        {
            // A second call keeps the existing manager, so its handlers are not subscribed twice.
            if (cmdManager != null) return;
            cmdManager = new CMDManager();
            cmdManager.SetUUIDs("0000fff0-0000-1000-8000-00805f9b34fb", "0000fff2-0000-1000-8000-00805f9b34fb", "0000fff1-0000-1000-8000-00805f9b34fb");
            // The MAC is stored before connecting so that OnDataReceived can treat the first
            // packet as module initialisation.
            cmdManager.OnCMDDeviceFound += (name, mac) =>
            {
                macAddress = mac;
                cmdManager.ConnectMac(mac);
            };
            cmdManager.OnCMDScanFailed += OnCMDFailed;
            cmdManager.OnPermissionDenied += permission => OnCMDFailed(CMDScanState.CMDDenied, permission);
            cmdManager.OnPermissionDontAsk += permission => OnCMDFailed(CMDScanState.CMDDontAsk, permission);
            cmdManager.OnCMDBLEReady += OnConnected;
            // A disconnect from the manager is handled like a failed connection, so the status
            // falls back to None.
            cmdManager.OnCMDBLEDisconnected += OnConnectionFailed;
            cmdManager.OnCMDBLENotify += OnDataReceived;
        }

        public void ClearCMDManager()
        {
            cmdManager?.Cleanup();
            // With the manager null, ConnectFormType, Disconnect and Write fall back to the
            // Windows link.
            cmdManager = null;
        }

        void OnCMDFailed(CMDScanState state, string message)
        {
            SetStatus(BluetoothStatusEnum.None);
            valsaNiaHelper.InvokeOnCMDState(state, message);
        }

        #region Device records

        string RecordKey(string tags)
        {
            return "valsania-aim-device-info-" + tags;
        }

        AimDeviceInfos LoadRecords(string tags)
        {
            string json = PlayerPrefs.GetString(RecordKey(tags), "");
            // With no saved string, an empty record list is used.
            return json == "" ? new AimDeviceInfos() : JsonUtility.FromJson<AimDeviceInfos>(json);
        }

        void SaveRecords(string tags, AimDeviceInfos infos)
        {
            PlayerPrefs.SetString(RecordKey(tags), JsonUtility.ToJson(infos));
        }

        /// <summary>
        /// Picks the record the next connection uses; recreate forgets its bond.
        /// </summary>
        public void initAimDeviceInfo(string tags, int deviceId, bool recreate)
        {
            // An existing record is kept unless recreate is set. Otherwise any record with this id
            // is replaced by a fresh, unbonded one and saved, so the next connection bonds anew.
            AimDeviceInfos infos = LoadRecords(tags);
            userTags = tags;
            aimDeviceInfo = infos.arry.Find(info => info.id == deviceId);
            if (aimDeviceInfo != null && !recreate) return;
            infos.arry.RemoveAll(info => info.id == deviceId);
            aimDeviceInfo = new AimDeviceInfo(deviceId);
            infos.arry.Add(aimDeviceInfo);
            SaveRecords(tags, infos);
        }

        public void onClearAimDeviceInfoByDeviceId(string tags, int deviceId)
        {
            AimDeviceInfos infos = LoadRecords(tags);
            infos.arry.RemoveAll(info => info.id == deviceId);
            SaveRecords(tags, infos);
            // The current record is dropped only when both tags and id match, so a later first
            // packet does not save it back.
            if (tags == userTags && aimDeviceInfo != null && aimDeviceInfo.id == deviceId) aimDeviceInfo = null;
        }

        public AimDeviceInfo onGetAimDeviceInfos(string tags, int deviceId)
        {
            return LoadRecords(tags).arry.Find(info => info.id == deviceId);
        }

        /// <summary>
        /// The MAC the current record is bonded to.
        /// </summary>
        public bool TryGetSavedBondMac(out string mac)
        {
            // A MAC is returned only for a record that is bonded (bInitMac) and holds a non-blank
            // MAC; otherwise mac is null and the result is false.
            mac = aimDeviceInfo != null && aimDeviceInfo.bInitMac && !string.IsNullOrWhiteSpace(aimDeviceInfo.mac) ? aimDeviceInfo.mac : null;
            return mac != null;
        }

        #endregion

        /// <summary>
        /// Connects by the link of this platform: the companion-device manager when it is on (the
        /// bonded MAC directly, else a scan for the filter names), else BleWinHelper on Windows.
        /// </summary>
        public void ConnectFormType()
        {
            if (bluetoothStatus != BluetoothStatusEnum.None)
            {
                ValsaNiaLogger.LogError(this, "[Connect] 只能在断开状态下连接！");
                return;
            }
            // Clearing both values makes the first packet of the new connection rerun module
            // initialisation.
            moduleInited = false;
            macAddress = null;
            if (cmdManager != null)
            {
                SetStatus(BluetoothStatusEnum.Connecting);
                string pipe = string.IsNullOrEmpty(filters) ? deviceConfig.deviceName : filters;
                // macAddress is the out target, so a bonded MAC is connected directly, and a miss
                // leaves it null until OnCMDDeviceFound sets it. Without a bond, each name is
                // trimmed and regex-escaped, so the scan matches names literally, e.g. "Aim.B"
                // becomes Aim\.B.
                if (TryGetSavedBondMac(out macAddress)) cmdManager.ConnectMac(macAddress);
                else cmdManager.StartScan(string.Join("|", pipe.Split('|').Select(name => Regex.Escape(name.Trim()))));
            }
            else if (windowsBle != null)
            {
                SetStatus(BluetoothStatusEnum.Connecting);
                // False means the attempt never started, so the status returns to None at once;
                // otherwise the callbacks settle it.
                if (!windowsBle.Connect()) SetStatus(BluetoothStatusEnum.None);
            }
            else
            {
                valsaNiaHelper.InvokeOnBluetoothError(BluetoothError.Unknown, "本平台没有可用的蓝牙连接方式");
            }
        }

        public void Disconnect()
        {
            if (cmdManager != null) cmdManager.Disconnect();
            else windowsBle?.Disconnect();
            // The status becomes None here at once, so a later OnConnectionFailed from the link
            // changes nothing.
            SetStatus(BluetoothStatusEnum.None);
        }

        void OnConnected()
        {
            lastBatteryRequestTime = Time.realtimeSinceStartup;
            SetStatus(BluetoothStatusEnum.Connected);
        }

        void OnConnectionFailed()
        {
            SetStatus(BluetoothStatusEnum.None);
        }

        void SetStatus(BluetoothStatusEnum status)
        {
            // A repeated status raises no event, so listeners see only real transitions, with both
            // the old and the new value.
            if (status == bluetoothStatus) return;
            BluetoothStatusEnum old = bluetoothStatus;
            bluetoothStatus = status;
            if (status == BluetoothStatusEnum.None)
            {
                moduleInited = false;
                battery = 0;
            }
            valsaNiaHelper.InvokeOnBluetoothStatusChanged(old, status);
        }

        void OnDataReceived(byte[] bytes)
        {
            // Runs once per connection, on the first packet after the MAC is known. On Windows the
            // MAC is parsed from the device id just before this call.
            if (!moduleInited && !string.IsNullOrEmpty(macAddress))
            {
                moduleInited = true;
                // Only an unbonded record takes this MAC, and a bonded one keeps its first MAC.
                // The record is removed and re-added so the saved list holds the updated copy.
                if (aimDeviceInfo != null && !aimDeviceInfo.bInitMac)
                {
                    AimDeviceInfos infos = LoadRecords(userTags);
                    infos.arry.RemoveAll(info => info.id == aimDeviceInfo.id);
                    aimDeviceInfo.setInitMac(macAddress);
                    infos.arry.Add(aimDeviceInfo);
                    SaveRecords(userTags, infos);
                }
                valsaNiaHelper.aimHandler.LoadCalibrateRecord();
                valsaNiaHelper.InvokeOnBluetoothModuleInited();
            }

            if (bytes.Length == 27 || bytes.Length == 39)
            {
                valsaNiaHelper.aimHandler.OnDataReceived(bytes);
            }
            else if (bytes.Length == 2)
            {
                // The key codes are the ASCII pairs "f1" (press) and "f2" (long press). Any other
                // 2-byte packet sets battery only when its second byte is 10, so {80, 10} gives
                // 80; the rest are dropped.
                if (bytes[0] == 'f' && bytes[1] == '1') valsaNiaHelper.InvokeOnFunctionKeyPress();
                else if (bytes[0] == 'f' && bytes[1] == '2') valsaNiaHelper.InvokeOnFunctionKeyLongPress();
                else if (bytes[1] == 10) battery = bytes[0];
            }
            else
            {
                valsaNiaHelper.shootChecker.OnDataReceived(bytes);
            }
        }

        bool Write(string command)
        {
            if (bluetoothStatus != BluetoothStatusEnum.Connected) return false;
            return cmdManager != null ? cmdManager.WriteString(command) : windowsBle.Write(command);
        }

        public bool RequestOpen9Axis()
        {
            return Write(DeviceConfig.CmdOpen9Axis);
        }

        public bool RequestClose9Axis()
        {
            return Write(DeviceConfig.CmdClose9Axis);
        }

        public bool RequestOpenInfrared()
        {
            return Write(DeviceConfig.CmdOpenInfrared);
        }

        public bool RequestCloseInfrared()
        {
            return Write(DeviceConfig.CmdCloseInfrared);
        }

        /// <summary>
        /// Makes the current attitude the six-axis origin.
        /// </summary>
        public void ResetSixAxisFusion()
        {
            // Runs only in the aim handler; nothing is sent to the device.
            valsaNiaHelper.aimHandler.DoIdentity();
        }
    }
}
