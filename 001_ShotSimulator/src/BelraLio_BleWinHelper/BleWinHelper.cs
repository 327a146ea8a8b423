/*
 * Connects a Unity app to one Bluetooth LE device on Windows through the BleApi native wrapper and
 * forwards its notifications to a BelraLio.BluetoothWindows channel. A call to Connect resets all
 * state and starts a device scan. Each Update drains the shared packet inbox, polls scan results
 * into a capped candidate table, and ends the scan early on a saved-MAC match, when the table is
 * full, or on timeout. When the scan reports FINISHED, a coroutine picks a device if none is
 * chosen yet, looks for the fff0 service and its fff1/fff2 characteristics, subscribes to notify,
 * and raises OnConnected. Any failure goes through HandleConnectFail, which clears every flag and
 * list. LateUpdate applies an optional heartbeat timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelraLio_BleWinHelper {

    /// <summary>
    /// One instance serves one connection at a time. The bool flags below form its state machine,
    /// and every path back to idle ends in ReinitAfterConnectFail.
    /// </summary>
    public class BleWinHelper : MonoBehaviour {

        /// <summary>Advertised service（短 UUID，扫描广播见 doc：0xFFF0）。</summary>
        public const ushort BleAdvertisedServiceUuid16 = 0xFFF0;

        /// <summary>默认广告名称精筛子串。</summary>
        public const string BleFilterNameKeyDefault = "WF";

        /// <summary>
        /// Substring test used by DeviceNamePassesFineFilter. When it is empty, the substring test
        /// is skipped, so a name can only pass through the whitelist path, and only when
        /// allowLegacyDeviceNameWhitelist is on.
        /// </summary>
        [Tooltip("名称精筛子串，默认 WF；可改为 WF_ 等以收紧匹配。留空则仅能通过下方白名单全名命中（若允许）。")]
        public string bleFilterNameKey = BleFilterNameKeyDefault;

        [Tooltip("关=关键字不区分大小写（wf/WF/Wf 均可）；开=严格按字面（如仅 WF 命中，wf 不命中）。")]
        public bool bleFilterNameKeyCaseSensitive = false;

        [Header("BLE 扫描（文档：0xFFF0 广播 + 名称关键字；Windows 见类注释）")]
        [Tooltip("开=名称含关键字（见 bleFilterNameKey）或白名单全名命中（忽略大小写，旧设备）。关=仅关键字子串（仍受大小写开关影响）。")]
        public bool allowLegacyDeviceNameWhitelist = true;

        [Tooltip("仅当 logBleVerbosePollStream 开启时生效：开=verbose 流里打印周边/未过精筛；关=verbose 流里只打印精筛候选。")]
        public bool logAllBleAdvertisements = false;

        [Tooltip("开=每次 Poll 按旧逻辑刷屏（ShouldEmitBleListStyleLog）；关=不打印该类逐条日志（推荐）。")]
        public bool logBleVerbosePollStream = false;

        [Tooltip("开=每新增一台进「目标候选列表」打一行；扫描 FINISHED 再打一次完整列表。关=不打。")]
        public bool logBleScanListEvents = true;

        /// <summary>精简「目标候选列表」末条名（仍参与排序，列表里排最后）。</summary>
        public const string LegacyDeviceNameSortLast = "Bbow_20210501";

        /// <summary>
        /// Handed to BleApi.SetBleScanMode at the start of every Connect. The DeviceInformationOnly
        /// value only causes a warning; the scan still starts.
        /// </summary>
        [Tooltip("须非 DeviceInformationOnly 才能在扫描期按广播 0xFFF0 过滤无关设备。扫描时长由本脚本 10s / 满 10 台控制。")]
        public BleApi.BleScanMode bleDllScanMode = BleApi.BleScanMode.Combined;

        [Header("BLE 诊断（PollData）")]
        [Tooltip("开=true：写入 BelraLio.BleWinrtDllSharedInbox，打印每帧从原生队列排空的通知包数量（需工程引用含 BleWinrtDllSharedInbox 的 BelraLio.dll）。")]
        public bool logBleDllInboxVerbose;

        [Tooltip("须与 logBleDllInboxVerbose 同时开启；每包一行 deviceId/len（极易刷屏）。")]
        public bool logBleDllInboxEachPacket;

        /// <summary>
        /// Read by WinRtDeviceIdMatchesSavedBondMac. That check is part of the qualifies test in
        /// Update and of TrySelectDevice.
        /// </summary>
        [Tooltip("AimDeviceInfo 已保存绑定 MAC 时，仅匹配该 MAC，避免枪类白名单含 Bbow 时误连弓箭后再断开。")]
        public bool restrictConnectToSavedMacWhenBonded = true;

        [Tooltip("当存档存在绑定 MAC（bInitMac）时：扫描中一旦命中该 MAC 且可连接，立即选中并结束扫描，不经名称筛选与长等待；扫描总时长上限见 fastReconnectScanMaxSeconds。")]
        public bool enableFastReconnectBySavedMac = true;

        /// <summary>
        /// Passed through ResolveScanPhaseTimeoutSeconds, which keeps it between 0.5 and
        /// DeviceScanPhaseDurationSeconds. For example, 3 stays 3, 0.2 becomes 0.5 and 20 becomes
        /// 10.
        /// </summary>
        [Tooltip("仅当 enableFastReconnectBySavedMac 且存档有 MAC 时生效：扫描最长秒数（找不到则结束）；一般 2～5。")]
        public float fastReconnectScanMaxSeconds = 3f;

        public string LogTag = "BleWinHelper-Log: ";
        public bool bDebug = true;
        void Log(string text) {
            if (!bDebug) return;
            Debug.Log(LogTag + text);
        }
        void Warn(string text) {
            if (!bDebug) return;
            Debug.LogWarning(LogTag + text);
        }
        void Error(string text) {
            if (!bDebug) return;
            Debug.Log(LogTag + text); //Error被显示为红色字体  无法区分“普通Error”和“duplicate registered ids”错误  所以全部用Log显示
        }

        /// <summary>
        /// Set by Connect and cleared only by ReinitAfterConnectFail. It blocks a second Connect
        /// and lets Disconnect proceed. HandleConnectFail also reads it to decide whether
        /// OnConnectionFailed fires.
        /// </summary>
        bool isConnectLocking = false;
        bool isScanningDevices = false;
        bool isScanningServices = false;
        bool isScanningCharacteristics = false;
        bool isSubscribed = false;
        bool isSubscribing = false;
        /// <summary>
        /// Last native error text. Update logs an error only when the text differs from this value,
        /// so a repeated error is reported once.
        /// </summary>
        string lastError = null;
        /// <summary>
        /// Non-null once a device is chosen. From then on, further scan results are drained and
        /// ignored, inbound packets for other device ids are dropped, and Update uses this id to
        /// match write errors.
        /// </summary>
        [SerializeField] private string selectedDeviceId = null;

        /// <summary>
        /// Pipe-separated full names for the legacy whitelist. PickFineFilterPipeForCurrentType
        /// selects one list per device type, and each part is trimmed before an exact
        /// case-insensitive compare.
        /// </summary>
        string targetDeviceNameAxis = "Bbow_20210501 | ARTEMIS | HOUYI | HOUYI Pro | ARTEMIS Pro";
        string targetDeviceName = "Bbow_20210501 | ARTEMIS Pro";
        string targetDeviceNameHOUYIPro = "HOUYI Pro | Bbow_20210501";
        string targetDeviceNameGun = "Pistol | Pistol M9 | Bbow_20210501";
        string targetDeviceNameGun_M17 = "Pistol M17";
        string targetDeviceNameGun_M416 = "Rifle M416";
        /// <summary>
        /// The coroutine compares these with == against the uuid strings returned by service and
        /// characteristic polling. Braces, case and format must therefore be identical for a match.
        /// </summary>
        string targetService = "{0000fff0-0000-1000-8000-00805f9b34fb}";
        string targetCharacteristicsNotify = "{0000fff1-0000-1000-8000-00805f9b34fb}";       //Notifications
        string targetCharacteristicsWrite = "{0000fff2-0000-1000-8000-00805f9b34fb}";        //Write

        /// <summary>
        /// Per-device id map of raw scan fields, all kept as strings. Booleans are stored through
        /// bool.ToString, which gives "True" or "False", so reads compare against "True".
        /// EnsureDeviceListEntry guarantees the four keys exist.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> deviceList = new Dictionary<string, Dictionary<string, string>>();
        List<string> serviceList = new List<string>();
        List<string> characteristicsList = new List<string>();

        /// <summary>扫描阶段：从 ADV 起计时与封顶用的候选快照（同 deviceId 只保留一条，先到先记）。</summary>
        private readonly Dictionary<string, ScanCandidateEntry> _scanCandidatesById =
            new Dictionary<string, ScanCandidateEntry>();

        /// <summary>扫描窗口秒数；默认 10s；快速重连时可缩短为 <see cref="fastReconnectScanMaxSeconds"/>。</summary>
        public const float DeviceScanPhaseDurationSeconds = 10f;

        /// <summary>
        /// Set per scan by Connect from ResolveScanPhaseTimeoutSeconds. Update compares elapsed
        /// time against it.
        /// </summary>
        private float _scanPhaseTimeoutSeconds = DeviceScanPhaseDurationSeconds;

        public const int MaxScanTargetCandidates = 10;

        private float _deviceScanPhaseStartTime;
        /// <summary>
        /// Makes CompleteScanPhaseAndSubscribe run once per scan. It is cleared only by
        /// ReinitAfterConnectFail.
        /// </summary>
        private bool _scanPhaseCompletionScheduled;

        /// <summary>
        /// A value type. An entry read from _scanCandidatesById is a copy, so
        /// MaybeUpsertScanCandidate must store it back after editing.
        /// </summary>
        private struct ScanCandidateEntry
        {
            public string DeviceId;
            public string Name;
            public int RssiDbm;
            public bool RssiValid;
            public bool IsConnectable;
        }

        /// <summary>
        /// Realtime stamp taken when the subscription succeeds. The heartbeat check does not start
        /// until one interval has passed since this moment.
        /// </summary>
        float _connectedTime = 0;
        /// <summary>
        /// Updated only by the PacketReceived handler, and only while subscribed to the selected
        /// device.
        /// </summary>
        float _receiveDataTime = 0;
        /// <summary>
        /// Zero or negative turns off the heartbeat check in LateUpdate.
        /// </summary>
        float _heartBeatInterval = 0;

        /// <summary>绑定扫描到 Helper 各入口。</summary>
        public static BleWinHelper RegisterTo(GameObject o, BelraLio.BluetoothWindows bluetoothWindows, string logTip = "first") {
            // Creates a child GameObject that carries the helper. It then points the channel's
            // Connect, Disconnect, Write and WriteByte delegates at this instance and relays its
            // three events back to the channel. The logTip value separates the log tags of several
            // helpers.
            var obj = new GameObject("BleWinHelper" + logTip);
            obj.transform.SetParent(o.transform);
            var bleWinHelper = obj.AddComponent<BleWinHelper>();
            bleWinHelper.LogTag = "BleWinHelper-" + logTip + ": ";
            bluetoothWindows.Connect = bleWinHelper.Connect;
            bluetoothWindows.Disconnect = bleWinHelper.Disconnect;
            bluetoothWindows.Write = bleWinHelper.Write;
            bluetoothWindows.WriteByte = bleWinHelper.WriteByte;
            bleWinHelper.OnConnected = () => { bluetoothWindows.OnConnected?.Invoke(); };
            bleWinHelper.OnConnectionFailed = () => { bluetoothWindows.OnConnectionFailed?.Invoke(); };
            bleWinHelper.OnScanEnded = (bSelectedDeviceId) => { bluetoothWindows.OnScanEnded?.Invoke(bSelectedDeviceId); };
            // WinRT 仅往 BleWinrtDllSharedInbox 入队；必须由 BelraLio 通道转发到应用层，否则 AimHandler 永远收不到 Notify。
            BelraLio.BleWinrtDllSharedInbox.PacketReceived += (deviceID, bytes) => {
                // Packet handlers run for every device id. Only packets from the selected device
                // refresh the heartbeat timestamp (and only once subscribed) and are passed on to
                // OnCharacteristicChanged.
                if (deviceID == bleWinHelper.selectedDeviceId && bleWinHelper.isSubscribed) {
                    bleWinHelper._receiveDataTime = Time.realtimeSinceStartup;
                }
                if (deviceID == bleWinHelper.selectedDeviceId) {
                    bluetoothWindows.OnCharacteristicChanged?.Invoke(deviceID, bytes);
                }
            };
            return bleWinHelper;
        }

        public void SetHeartBeat(float interval) {
            _heartBeatInterval = interval;
        }

        void Awake() {
        }

        void OnDestroy() {
            // Shuts down the native layer when this component is destroyed.
            BleApi.Quit();
        }

        void Update() {
            // Diagnostic switches are copied into the inbox every frame, so changes made in the
            // Inspector take effect at once. The pump runs before any polling in this method.
            BelraLio.BleWinrtDllSharedInbox.VerboseLogPollDispatch = logBleDllInboxVerbose;
            BelraLio.BleWinrtDllSharedInbox.LogEachPacket = logBleDllInboxEachPacket;
            // 必须每 Unity 帧同步排空 WinRT 共享队列，并派发通知，BLE 数据才能进入 Notify 链路。
            BelraLio.BleWinrtDllSharedInbox.PumpOncePerUnityFrame();
            BleApi.ScanStatus status;

            // Drains every pending scan update this frame. The loop runs until a poll returns
            // something other than AVAILABLE.
            if (isScanningDevices) {
                BleApi.DeviceUpdate res = new BleApi.DeviceUpdate();
                do {
                    status = BleApi.PollDevice(ref res, false);
                    if (status == BleApi.ScanStatus.AVAILABLE) {
                        // In a do-while, continue jumps to the loop condition. Since status is
                        // AVAILABLE there, draining goes on and the result is discarded once a
                        // device has been chosen.
                        if(selectedDeviceId != null) continue; //skip and continue pull all the data
                        // Updates can arrive with only some fields changed, so values are merged
                        // into the stored entry and each read uses the accumulated state.
                        EnsureDeviceListEntry(res.id);
                        if (res.nameUpdated) {
                            deviceList[res.id]["name"] = res.name;
                        }
                        if (res.isConnectableUpdated) {
                            deviceList[res.id]["isConnectable"] = res.isConnectable.ToString();
                        }
                        if (res.rssiUpdated) {
                            deviceList[res.id]["rssi"] = res.rssiDbm.ToString();
                            deviceList[res.id]["rssiValid"] = "True";
                        }
                        var deviceName = deviceList[res.id]["name"];
                        // A device counts as connectable if this update says so or if any earlier
                        // update did.
                        var isConnectable = res.isConnectable || deviceList[res.id]["isConnectable"] == "True";
                        // A saved-MAC match selects the device and stops the scan. Name filtering
                        // and candidate handling are then skipped for this device.
                        if (TryFastSelectBySavedBondMac(res.id, isConnectable)) {
                            continue;
                        }
                        var typeName = PickFineFilterPipeForCurrentType((AimDeviceType)AimHandler.ins.aimDeviceInfo.type);

                        // 名称含 bleFilterNameKey 子串，或旧设备整机白名单（不区分大小写）；见 DeviceNamePassesFineFilter
                        bool qualifies = DeviceNamePassesFineFilter(deviceName, typeName)
                              && WinRtDeviceIdMatchesSavedBondMac(res.id);

                        if (logBleVerbosePollStream &&
                                ShouldEmitBleListStyleLog(logAllBleAdvertisements, qualifies, res, deviceName)) {
                            LogBleVerbosePollStreamLine(qualifies, deviceName, res.id, res);
                        }

                        // Only named devices that pass both the name filter and the bond-MAC check
                        // enter the candidate table. An entry is logged as new only on its first
                        // insert.
                        if (qualifies) {
                            if (!string.IsNullOrWhiteSpace(deviceName)) {
                                bool isNewCandidate =
                                    MaybeUpsertScanCandidate(res.id, deviceName.Trim(), isConnectable, res);
                                if (logBleScanListEvents && isNewCandidate) {
                                    LogBleScanNewCandidateLine(deviceName, res.id, res);
                                }
                            }
                        }
                    } else if (status == BleApi.ScanStatus.FINISHED) {
                        // Clearing the flag first ends device polling.
                        // CompleteScanPhaseAndSubscribe then starts the connect coroutine.
                        isScanningDevices = false;
                        CompleteScanPhaseAndSubscribe();
                        break;
                    }
                } while (status == BleApi.ScanStatus.AVAILABLE);

                // Timeout and cap only ask the native scan to stop. isScanningDevices stays true,
                // so completion still runs through the FINISHED branch of a later poll.
                if (isScanningDevices && selectedDeviceId == null) {
                    bool reachedMax = _scanCandidatesById.Count >= MaxScanTargetCandidates;
                    bool timedOut = Time.realtimeSinceStartup - _deviceScanPhaseStartTime >=
                                    _scanPhaseTimeoutSeconds;
                    if (reachedMax || timedOut) {
                        BleApi.StopDeviceScan();
                    }
                }
            }

            // The coroutine waits on this flag. It is cleared when polling reports FINISHED, and
            // the uuids gathered so far stay in serviceList.
            if (isScanningServices) {
                do {
                    BleApi.Service res = new BleApi.Service();
                    status = BleApi.PollService(out res, false);
                    if (status == BleApi.ScanStatus.AVAILABLE) {
                        serviceList.Add(res.uuid);
                    } else if (status == BleApi.ScanStatus.FINISHED) {
                        isScanningServices = false;
                    }
                } while (status == BleApi.ScanStatus.AVAILABLE);
            }

            // Same pattern as service polling. The coroutine waits until FINISHED clears the flag.
            if (isScanningCharacteristics) {
                do {
                    BleApi.Characteristic res = new BleApi.Characteristic();
                    status = BleApi.PollCharacteristic(out res, false);
                    if (status == BleApi.ScanStatus.AVAILABLE) {
                        Log("res.userDescription:" + res.userDescription + ",res.uuid:" + res.uuid);
                        characteristicsList.Add(res.uuid);
                    } else if (status == BleApi.ScanStatus.FINISHED) {
                        isScanningCharacteristics = false;
                    }
                } while (status == BleApi.ScanStatus.AVAILABLE);
            }

            // Polled every frame. A new message is logged once, and the same text is not logged
            // again until it changes.
            BleApi.ErrorMessage errorMessage;
            BleApi.GetError(out errorMessage);
            if (lastError != errorMessage.msg) {
                Error(errorMessage.msg);
                lastError = errorMessage.msg;

                // A new error that names SendDataAsync and contains the selected id while
                // subscribed is treated as a lost link, and the full failure path runs.
                if (lastError != null && selectedDeviceId != null &&
                    lastError.Contains("SendDataAsync") && lastError.Contains(selectedDeviceId) && isSubscribed) {
                    //蓝牙意外断开
                    HandleConnectFail();
                }
            }
        }

        /// <summary>
        /// Returns the text after the last dash. For example, "abc-12:34" gives "12:34". A null or
        /// empty id gives null, and an id with no dash or ending in a dash is returned whole.
        /// </summary>
        private static string ExtractMacFromDeviceId(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId)) {
                return null;
            }

            int lastDash = deviceId.LastIndexOf('-');
            if (lastDash >= 0 && lastDash < deviceId.Length - 1) {
                return deviceId.Substring(lastDash + 1);
            }

            return deviceId;
        }

        private static string FormatScanDeviceNameForLog(string name)
        {
            return string.IsNullOrWhiteSpace(name) ? "无广播名" : name.Trim();
        }

        /// <summary>
        /// Summarizes the active name rule for list-style logs, such as keyword "WF"
        /// (case-insensitive) or whitelist names.
        /// </summary>
        private string BleListMetaDescription()
        {
            var key = string.IsNullOrEmpty(bleFilterNameKey) ? "(无，仅白名单)" : bleFilterNameKey;
            var caseDes = bleFilterNameKeyCaseSensitive ? "敏感" : "不敏感";
            if (allowLegacyDeviceNameWhitelist) {
                return "关键字「" + key + "」(" + caseDes + ")或旧名";
            }

            return "仅关键字「" + key + "」(" + caseDes + ")";
        }

        private static string FormatRssiForLog(BleApi.DeviceUpdate res) {
            return res.rssiUpdated ? res.rssiDbm + " dBm" : "—";
        }

        private void LogBleVerbosePollStreamLine(
                bool qualifies,
                string deviceName,
                string deviceId,
                BleApi.DeviceUpdate res) {
            var mac = ExtractMacFromDeviceId(deviceId) ?? deviceId;
            var rssi = FormatRssiForLog(res);
            var nm = FormatScanDeviceNameForLog(deviceName);
            var key = string.IsNullOrEmpty(bleFilterNameKey) ? "(无，仅白名单)" : bleFilterNameKey;
            var caseDes = bleFilterNameKeyCaseSensitive ? "敏感" : "不敏感";
            if (logAllBleAdvertisements)
            {
                Log(
                    "BLE | 粗:广播0x" + BleAdvertisedServiceUuid16.ToString("X4") + "(DLL模式) | 精:" +
                    (qualifies ? "候选" : "否") +
                    (allowLegacyDeviceNameWhitelist ? "+白名单" : "/仅关键字「" + key + "」(" + caseDes + ")") +
                    " | 名:" + nm + " | MAC:" + mac + " | RSSI:" + rssi);
            }
            else
            {
                Log(
                    "BLE列表 | 0x" + BleAdvertisedServiceUuid16.ToString("X4") + " | " + BleListMetaDescription() +
                    " | 名:" + nm + " | MAC:" + mac + " | RSSI:" + rssi);
            }
        }

        private void LogBleScanNewCandidateLine(string deviceName, string deviceId, BleApi.DeviceUpdate res) {
            var mac = ExtractMacFromDeviceId(deviceId) ?? deviceId;
            var rssi = FormatRssiForLog(res);
            var nm = FormatScanDeviceNameForLog(deviceName);
            Log(
                "BLE列表·新进 | 0x" + BleAdvertisedServiceUuid16.ToString("X4") + " | " + BleListMetaDescription() +
                " | 名:" + nm + " | MAC:" + mac + " | RSSI:" + rssi);
        }

        /// <summary>扫描结束：把目标候选打一遍（与选设备顺序一致：先按名序再同名按 RSSI）。</summary>
        private void LogBleScanFinalSummary() {
            var list = _scanCandidatesById.Values.ToList();
            list.Sort(CompareScanCandidates);
            Log("BLE列表·结束 | 共 " + list.Count + " 台（" + LegacyDeviceNameSortLast + " 置尾 / 同名 RSSI 序）");
            for (var i = 0; i < list.Count; i++) {
                var e = list[i];
                var mac = ExtractMacFromDeviceId(e.DeviceId) ?? e.DeviceId;
                var rssi = e.RssiValid ? (e.RssiDbm + " dBm") : "—";
                Log(
                    "  [" + (i + 1) + "] 名:" + FormatScanDeviceNameForLog(e.Name) + " | MAC:" + mac +
                    " | RSSI:" + rssi + " | 可连:" + e.IsConnectable);
            }
        }

        /// <summary>
        /// Skips updates that change nothing. It also skips updates that change only RSSI for a
        /// device whose name is still empty, which cuts noise from unnamed devices.
        /// </summary>
        private static bool ShouldLogScanLine(BleApi.DeviceUpdate res, string deviceNameCached)
        {
            if (!res.nameUpdated && !res.isConnectableUpdated && !res.rssiUpdated) {
                return false;
            }

            if (res.rssiUpdated && !res.nameUpdated && !res.isConnectableUpdated &&
                string.IsNullOrWhiteSpace(deviceNameCached)) {
                return false;
            }

            return true;
        }

        /// <summary>日常巡检：开=全表广播；关=仅精筛通过且含名/可连等首包字段。</summary>
        private static bool ShouldEmitBleListStyleLog(
                bool logAll,
                bool passesFineFilter,
                BleApi.DeviceUpdate res,
                string deviceNameCached) {
            // With logAll on, every meaningful update is logged. Otherwise only devices that pass
            // the fine filter are logged, and only on updates that carry a name or connectable
            // flag.
            if (logAll) {
                return ShouldLogScanLine(res, deviceNameCached);
            }

            if (!passesFineFilter) {
                return false;
            }

            return res.nameUpdated || res.isConnectableUpdated;
        }

        /// <summary>
        /// 名称匹配：含 <see cref="bleFilterNameKey"/> 子串（精筛关键字，默认 WF；大小写受开关控制）；或开启白名单时与旧设备名全名匹配（忽略大小写）。
        /// </summary>
        private bool DeviceNamePassesFineFilter(string deviceName, string pipeSeparatedLegacyNames) {
            // The check order is keyword first, then whitelist. Example with key "WF",
            // case-insensitive: " wf_01 " is trimmed to "wf_01", which contains the key, so it
            // passes. "ARTEMIS Pro" against "Bbow_20210501 | ARTEMIS Pro" passes through the
            // whitelist.
            if (string.IsNullOrWhiteSpace(deviceName)) {
                return false;
            }

            var trimmed = deviceName.Trim();
            var cmp = bleFilterNameKeyCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (!string.IsNullOrEmpty(bleFilterNameKey) && trimmed.IndexOf(bleFilterNameKey, cmp) >= 0) {
                return true;
            }

            if (!allowLegacyDeviceNameWhitelist) {
                return false;
            }

            if (string.IsNullOrWhiteSpace(pipeSeparatedLegacyNames)) {
                return false;
            }

            // Each part is trimmed, so spaces around the pipes do not matter. Names are matched
            // whole, not as substrings.
            foreach (var part in pipeSeparatedLegacyNames.Split('|')) {
                var t = part.Trim();
                if (string.Equals(t, trimmed, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps the stored device type to its whitelist. Any type not listed falls back to the
        /// combined list in targetDeviceNameAxis.
        /// </summary>
        private string PickFineFilterPipeForCurrentType(AimDeviceType type) {
            if (type == AimDeviceType.HOUYIPRO) {
                return targetDeviceNameHOUYIPro;
            }

            if (type == AimDeviceType.ARTEMISPRO) {
                return targetDeviceName;
            }

            if (type == AimDeviceType.Gun) {
                return targetDeviceNameGun;
            }

            if (type == AimDeviceType.PistolM17) {
                return targetDeviceNameGun_M17;
            }

            if (type == AimDeviceType.RifleM416) {
                return targetDeviceNameGun_M416;
            }

            return targetDeviceNameAxis;
        }

        /// <summary>
        /// Keeps only hex digits, in upper case. For example, "aa:bb-01" becomes "AABB01". Null or
        /// empty input gives an empty string.
        /// </summary>
        private static string NormalizeMacHexDigits(string mac)
        {
            if (string.IsNullOrEmpty(mac)) {
                return "";
            }

            return new string(mac.Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        }

        /// <summary>
        /// Succeeds only when the aim info exists, bInitMac is set, and the stored MAC is not
        /// blank.
        /// </summary>
        private bool TryGetSavedBondMacFromAim(out string mac)
        {
            mac = null;
            if (AimHandler.ins == null || AimHandler.ins.aimDeviceInfo == null) {
                return false;
            }

            var info = AimHandler.ins.aimDeviceInfo;
            if (!info.bInitMac || string.IsNullOrWhiteSpace(info.mac)) {
                return false;
            }

            mac = info.mac;
            return true;
        }

        /// <summary>已绑定时仅允许与 AimDeviceInfo.mac 一致的 WinRT 设备 Id（含 ExtractMac 后的 MAC）。</summary>
        private bool WinRtDeviceIdMatchesSavedBondMac(string deviceId)
        {
            // Lets the device through whenever the rule is off, no MAC is saved, or either side
            // normalizes to empty. It rejects only a real mismatch.
            if (!restrictConnectToSavedMacWhenBonded) {
                return true;
            }

            if (!TryGetSavedBondMacFromAim(out var savedMac)) {
                return true;
            }

            var savedNorm = NormalizeMacHexDigits(savedMac);
            var deviceMac = NormalizeMacHexDigits(ExtractMacFromDeviceId(deviceId));
            if (string.IsNullOrEmpty(savedNorm) || string.IsNullOrEmpty(deviceMac)) {
                return true;
            }

            // Matches in both directions, so a shorter string inside a longer one passes. For
            // example, saved "A1B2C3" matches device "00A1B2C3".
            return deviceMac.Contains(savedNorm) || savedNorm.Contains(deviceMac);
        }

        /// <summary>
        /// Same test as above, but empty input counts as no match. Fast reconnect therefore never
        /// fires without two real MACs.
        /// </summary>
        private static bool SavedMacMatchesWinRtDeviceId(string savedMac, string deviceId)
        {
            var deviceMac = NormalizeMacHexDigits(ExtractMacFromDeviceId(deviceId));
            var savedNorm = NormalizeMacHexDigits(savedMac);
            if (string.IsNullOrEmpty(deviceMac) || string.IsNullOrEmpty(savedNorm)) {
                return false;
            }

            return deviceMac.Contains(savedNorm) || savedNorm.Contains(deviceMac);
        }

        /// <summary>
        /// 重连加速：若广播 MAC 与本地存档绑定 MAC 一致且当前可连接，立即选中并停扫，跳过名称前缀/白名单与 10s 扫满。
        /// </summary>
        private bool TryFastSelectBySavedBondMac(string deviceId, bool isConnectable)
        {
            // Needs the feature on, a connectable device, a saved MAC and a MAC match. Returning
            // true makes Update skip name filtering for this update.
            if (!enableFastReconnectBySavedMac) {
                return false;
            }

            if (!isConnectable) {
                return false;
            }

            if (!TryGetSavedBondMacFromAim(out var savedMac)) {
                return false;
            }

            if (!SavedMacMatchesWinRtDeviceId(savedMac, deviceId)) {
                return false;
            }

            // Only the native stop is called. The poll loop then discards the remaining results,
            // and FINISHED leads into the subscribe coroutine with this id.
            selectedDeviceId = deviceId;
            BleApi.StopDeviceScan();
            if (logBleScanListEvents || bDebug) {
                Log("BLE·快速重连 | 按存档 MAC 命中（" + NormalizeMacHexDigits(savedMac) +
                    "），跳过名称筛选；等待 FINISHED 后建链。");
            }

            return true;
        }

        /// <summary>
        /// Shortens the window only when a saved MAC exists. Otherwise the full window is used.
        /// </summary>
        private float ResolveScanPhaseTimeoutSeconds()
        {
            if (enableFastReconnectBySavedMac && TryGetSavedBondMacFromAim(out _)) {
                return Mathf.Min(
                        DeviceScanPhaseDurationSeconds,
                        Mathf.Max(0.5f, fastReconnectScanMaxSeconds));
            }

            return DeviceScanPhaseDurationSeconds;
        }

        /// <summary>命中精筛后停扫并记录 selectedDeviceId。</summary>
        private bool TrySelectDevice(string filterNames, string deviceName, bool isConnectable, string typeName, string deviceId) {
            // Used after the scan has finished. A candidate must be connectable, named, pass the
            // name filter and pass the bond-MAC rule.
            if (!isConnectable || string.IsNullOrWhiteSpace(deviceName)) {
                return false;
            }
            if (!DeviceNamePassesFineFilter(deviceName, filterNames)) {
                return false;
            }
            if (!WinRtDeviceIdMatchesSavedBondMac(deviceId)) {
                return false;
            }

            selectedDeviceId = deviceId;
            // By this point, the FINISHED branch has already cleared isScanningDevices, so this
            // call returns without calling the native stop again.
            StopDeviceScan();
            Log("匹配设备 [" + typeName + "] " + FormatScanDeviceNameForLog(deviceName) + " | MAC:" +
                (ExtractMacFromDeviceId(deviceId) ?? deviceId));
            return true;
        }

        /// <summary>
        /// Creates an entry with all four defaults. For an existing entry, only missing RSSI keys
        /// are added, and stored values are never overwritten.
        /// </summary>
        private void EnsureDeviceListEntry(string id) {
            if (!deviceList.ContainsKey(id)) {
                deviceList[id] = new Dictionary<string, string> {
                    { "name", "" },
                    { "isConnectable", "False" },
                    { "rssi", "" },
                    { "rssiValid", "False" },
                };
                return;
            }

            var entry = deviceList[id];
            if (!entry.ContainsKey("rssi")) {
                entry["rssi"] = "";
            }
            if (!entry.ContainsKey("rssiValid")) {
                entry["rssiValid"] = "False";
            }
        }

        /// <summary>入候选表：新增返回 true 并用于「新进」日志；字段有更新时原地 upsert。满员则丢弃返回 false。</summary>
        private bool MaybeUpsertScanCandidate(string deviceId, string nameTrimmed, bool isConnectable,
            BleApi.DeviceUpdate res) {
            // Existing entries take the latest name and keep connectable once it has been seen.
            // RSSI changes only when this update carries one.
            if (_scanCandidatesById.TryGetValue(deviceId, out var existing)) {
                existing.Name = nameTrimmed;
                existing.IsConnectable = isConnectable || existing.IsConnectable;
                if (res.rssiUpdated) {
                    existing.RssiDbm = res.rssiDbm;
                    existing.RssiValid = true;
                }
                _scanCandidatesById[deviceId] = existing;
                return false;
            }

            // Once the table holds MaxScanTargetCandidates entries, new devices are dropped.
            if (_scanCandidatesById.Count >= MaxScanTargetCandidates) {
                return false;
            }

            _scanCandidatesById[deviceId] = new ScanCandidateEntry {
                DeviceId = deviceId,
                Name = nameTrimmed,
                IsConnectable = isConnectable,
                RssiDbm = res.rssiDbm,
                RssiValid = res.rssiUpdated,
            };

            // Reaching the cap asks the native scan to stop. Update also makes the same check
            // after draining.
            if (_scanCandidatesById.Count >= MaxScanTargetCandidates) {
                BleApi.StopDeviceScan();
            }

            return true;
        }

        /// <summary>
        /// The legacy name sorts last, then names in ordinal order, then stronger RSSI first.
        /// Example: WF_A at -60, WF_A at -80 and Bbow_20210501 sort in that order.
        /// </summary>
        private static int CompareScanCandidates(ScanCandidateEntry a, ScanCandidateEntry b) {
            bool aLast = string.Equals(a.Name?.Trim(), LegacyDeviceNameSortLast, StringComparison.Ordinal);
            bool bLast = string.Equals(b.Name?.Trim(), LegacyDeviceNameSortLast, StringComparison.Ordinal);
            if (aLast != bLast) {
                return aLast ? 1 : -1;
            }

            int nameCmp = string.Compare(a.Name, b.Name, StringComparison.Ordinal);
            if (nameCmp != 0) {
                return nameCmp;
            }

            // An unknown RSSI counts as int.MinValue, so it sorts after every valid reading of the
            // same name.
            int rssiA = a.RssiValid ? a.RssiDbm : int.MinValue;
            int rssiB = b.RssiValid ? b.RssiDbm : int.MinValue;
            return rssiB.CompareTo(rssiA);
        }

        private static string TypeNameForLog(AimDeviceType type) {
            if (type == AimDeviceType.HOUYIPRO) {
                return "HOUYIPro";
            }

            if (type == AimDeviceType.ARTEMISPRO) {
                return "ARTEMISPRO";
            }

            if (type == AimDeviceType.Gun) {
                return "Pistol";
            }

            if (type == AimDeviceType.PistolM17) {
                return "PistolM17";
            }

            if (type == AimDeviceType.RifleM416) {
                return "RifleM416";
            }

            return "Axis";
        }

        /// <summary>在「按序挑目标」阶段按顺序挑一台可连设备（含精简名与 RSSI 同名排序，与候选列表日志一致）。</summary>
        private void TryPickDeviceFromSortedScanCandidates() {
            // Does nothing without aim info. No device is chosen, and the coroutine later fails
            // the connection.
            if (AimHandler.ins == null || AimHandler.ins.aimDeviceInfo == null) {
                return;
            }

            var type = (AimDeviceType)AimHandler.ins.aimDeviceInfo.type;
            var filterNames = PickFineFilterPipeForCurrentType(type);
            var typeName = TypeNameForLog(type);
            var sorted = _scanCandidatesById.Values.ToList();
            sorted.Sort(CompareScanCandidates);
            if (sorted.Count > 0) {
                Log("扫描结束：从候选列表按序尝试连接 [" + typeName + "]（" + LegacyDeviceNameSortLast +
                    " 置尾 / 同名 RSSI）。");
            }

            // Tries candidates in sorted order and stops at the first one that TrySelectDevice
            // accepts.
            foreach (var entry in sorted) {
                if (TrySelectDevice(filterNames, entry.Name, entry.IsConnectable, typeName, entry.DeviceId)) {
                    break;
                }
            }
        }

        /// <summary>
        /// The only handoff from scanning to connecting. If no device was chosen during the scan,
        /// it picks one from the sorted candidates.
        /// </summary>
        private void CompleteScanPhaseAndSubscribe()
        {
            if (_scanPhaseCompletionScheduled) {
                return;
            }

            _scanPhaseCompletionScheduled = true;
            if (logBleScanListEvents) {
                LogBleScanFinalSummary();
            }

            if (selectedDeviceId == null) {
                TryPickDeviceFromSortedScanCandidates();
            }

            // Unity runs a coroutine up to its first yield inside StartCoroutine. With no device
            // chosen, HandleConnectFail therefore runs before the next line, and OnScanEnded
            // receives false.
            StartCoroutine(ScanServiceAndCharacteristicsToSubscribe());
            Log(" ScanStatus FINISHED ！");
            OnScanEnded?.Invoke(selectedDeviceId != null);
        }

        System.Action<bool> OnScanEnded;
        System.Action OnConnected;
        System.Action OnConnectionFailed;

        void LateUpdate() {
            /*
             * 心跳超时：上次收包时间、连接成功时间
             */
            if (_heartBeatInterval > 0) {
                // Fires only after a full interval both since connecting and since the last
                // packet. Example: interval 3, connected at 10, last packet at 11, now 14.2 gives
                // 4.2 and 3.2, both at least 3, so the link is dropped.
                if (isSubscribed && Time.realtimeSinceStartup - _connectedTime >= _heartBeatInterval) {
                    if (Time.realtimeSinceStartup - _receiveDataTime >= _heartBeatInterval) {
                        HandleConnectFail();
                    }
                }
            }
        }

        /// <summary>
        /// Rejected while a connection attempt or scan is running. Otherwise it clears all earlier
        /// state, sets the scan mode, starts the scan, and records when the scan started and how
        /// long it may run.
        /// </summary>
        bool Connect() {
            if(isConnectLocking || isScanningDevices) {
                Warn("Connect Invalid, because is in connect.");
                return false;
            }

            // Resetting first gives each scan an empty candidate table, device map and completion
            // flag.
            ReinitAfterConnectFail();

            if (bleDllScanMode == BleApi.BleScanMode.DeviceInformationOnly) {
                Warn("BleDllScanMode=DeviceInformationOnly：扫描期无法按广播 0xFFF0 过滤耳机/手环等，建议 Combined 或 AdvertisementWatcherFff0。");
            }

            BleApi.SetBleScanMode(bleDllScanMode);
            BleApi.StartDeviceScan();
            isConnectLocking = true;
            isScanningDevices = true;
            _deviceScanPhaseStartTime = Time.realtimeSinceStartup;
            _scanPhaseTimeoutSeconds = ResolveScanPhaseTimeoutSeconds();

            var nameKey = string.IsNullOrEmpty(bleFilterNameKey) ? "（无子串，仅白名单）" : bleFilterNameKey;
            var caseDes = bleFilterNameKeyCaseSensitive ? "区分大小写" : "不区分大小写";
            if (enableFastReconnectBySavedMac && TryGetSavedBondMacFromAim(out var bondedMac)) {
                Log("开始扫描：检测到存档 MAC（" + NormalizeMacHexDigits(bondedMac) + "），优先按 MAC 快速匹配（≤" +
                    _scanPhaseTimeoutSeconds.ToString("0.#") + "s），命中即连；否则再走名称列表。");
            } else {
                Log(
                    "开始扫描：广播 0x" + BleAdvertisedServiceUuid16.ToString("X4") + "（DLL 模式）+ 名称子串「" + nameKey + "」（" + caseDes +
                    "）/ 旧名白名单；最长 " + _scanPhaseTimeoutSeconds.ToString("0.#") + "s，最多 " + MaxScanTargetCandidates + " 台候选，结束后按序匹配。");
            }

            return true;
        }

        /// <summary>
        /// Guarded by the flag, so calling it when no scan is running has no effect.
        /// </summary>
        void StopDeviceScan() {
            if (!isScanningDevices) {
                return;
            }

            BleApi.StopDeviceScan();
            isScanningDevices = false;
            Log("Stop DeviceScan！");
        }

        /// <summary>
        /// Runs one step per phase. It waits frame by frame for service polling, then
        /// characteristic polling, then subscribes. Every missing piece ends in HandleConnectFail.
        /// </summary>
        IEnumerator ScanServiceAndCharacteristicsToSubscribe() {
            isSubscribing = true;

            if(selectedDeviceId == null) {
                HandleConnectFail();
                yield break;
            }
            Log("SelectedDeviceId OK");

            // The list is cleared after the scan request but before the first frame of waiting.
            // Polling only adds entries during Update, so no results are lost.
            BleApi.ScanServices(selectedDeviceId);
            isScanningServices = true;
            serviceList.Clear();
            while (isScanningServices) yield return null;

            // The target service must appear among the reported services.
            bool hasTargetService = false;
            foreach (var service in serviceList) {
                if (service == targetService) {
                    hasTargetService = true;
                    Log("FindTargetService OK");
                    break;
                }
            }
            if (!hasTargetService) {
                HandleConnectFail();
                yield break;
            }

            BleApi.ScanCharacteristics(selectedDeviceId, targetService);
            isScanningCharacteristics = true;
            characteristicsList.Clear();
            while (isScanningCharacteristics) yield return null;

            // Both the notify and the write characteristic must be present. Missing either one
            // fails the connection.
            bool hasTargetCharacteristicsNotify = false;
            bool hasTargetCharacteristicsWrite = false;
            foreach (var characteristic in characteristicsList) {
                if (characteristic == targetCharacteristicsNotify) {
                    hasTargetCharacteristicsNotify = true;
                    Log("FindTargetCharacteristicsNotify OK");
                } else if (characteristic == targetCharacteristicsWrite) {
                    hasTargetCharacteristicsWrite = true;
                    Log("FindTargetCharacteristicsWrite OK");
                }
            }
            if (!hasTargetCharacteristicsNotify || !hasTargetCharacteristicsWrite) {
                HandleConnectFail();
                yield break;
            }

            // isSubscribing is cleared only here or by a reset. Until then, Disconnect refuses to
            // run.
            BleApi.SubscribeCharacteristic(selectedDeviceId, targetService, targetCharacteristicsNotify, false);
            isSubscribed = true;
            isSubscribing = false;

            BleApi.StartBlePushThread();
            Log("SubscribeCharacteristicNotify OK");
            // Sets the start of the heartbeat grace period.
            _connectedTime = Time.realtimeSinceStartup;
            OnConnected?.Invoke();
        }

        /// <summary>
        /// Stops the push thread, disconnects any selected device and resets all state.
        /// OnConnectionFailed fires only if a connection attempt was in progress.
        /// </summary>
        void HandleConnectFail() {
            BleApi.StopBlePushThread();
            if (selectedDeviceId != null) {
                BleApi.Disconnect(selectedDeviceId);
            }
            
            // Read before the reset, because ReinitAfterConnectFail clears isConnectLocking.
            var needInvokeOnConnectionFailed = isConnectLocking;
            ReinitAfterConnectFail();
            
            if (needInvokeOnConnectionFailed) {
                OnConnectionFailed?.Invoke();
            }
        }

        /// <summary>
        /// Shared by Connect, failure and Disconnect. It returns every flag, the selection and all
        /// lists to idle.
        /// </summary>
        void ReinitAfterConnectFail() {
            isConnectLocking = false;
            isScanningDevices = false;
            isScanningServices = false;
            isScanningCharacteristics = false;
            isSubscribed = false;
            isSubscribing = false;
            selectedDeviceId = null;
            _scanPhaseCompletionScheduled = false;
            _scanCandidatesById.Clear();
            deviceList.Clear();
            serviceList.Clear();
            characteristicsList.Clear();
        }

        bool Write(string text) {
            if (!isSubscribed) {
                return false;
            }

            // ASCII encoding turns characters outside ASCII into '?'.
            var argBytes = System.Text.Encoding.ASCII.GetBytes(text);
            BleApi.BLEData data = default;
            // The native struct carries a fixed 512-byte buffer. size tells how many bytes of it
            // are in use.
            data.buf = new byte[512];
            data.size = (short) argBytes.Length;
            data.deviceId = selectedDeviceId;
            data.serviceUuid = targetService;
            data.characteristicUuid = targetCharacteristicsWrite;
            for (var i = 0; i < argBytes.Length; i++) {
                data.buf[i] = argBytes[i];
            }

            BleApi.SendData(in data, false);
            return true;
        }

        /// <summary>
        /// Same framing as Write, but it sends the caller's bytes without any encoding.
        /// </summary>
        bool WriteByte(byte[] payload) {
            if (!isSubscribed) {
                return false;
            }
            BleApi.BLEData data = default;
            data.buf = new byte[512];
            data.size = (short)payload.Length;
            data.deviceId = selectedDeviceId;
            data.serviceUuid = targetService;
            data.characteristicUuid = targetCharacteristicsWrite;
            for (var i = 0; i < payload.Length; i++) {
                data.buf[i] = payload[i];
            }

            BleApi.SendData(in data, false);
            Log("Write(byte[])");
            return true;
        }

        /// <summary>
        /// Allowed only during a connection attempt and never while subscribing. Otherwise it stops
        /// the push thread and any running scan, disconnects the selected device and resets. Unlike
        /// the failure path, it never raises OnConnectionFailed.
        /// </summary>
        bool Disconnect() {
            if(!isConnectLocking) {
                Warn("Disconnect Invalid, because not in connect.");
                return false;
            }

            if(isSubscribing) {
                Warn("Disconnect Invalid, because is subscribing.");
                return false;
            }

            BleApi.StopBlePushThread();
            if(isScanningDevices) {
                StopDeviceScan();
            }
            if(selectedDeviceId != null) {
                BleApi.Disconnect(selectedDeviceId);
            }
            ReinitAfterConnectFail();

            Log("Disconnect OK");
            return true;
        }
    }
}
