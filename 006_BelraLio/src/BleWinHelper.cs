/*
 * Runs a Windows BLE connection for one pen-style device through the native BleApi wrapper, driven
 * by Unity's frame loop. Connect resets state and starts a device scan. Update drains scan results
 * each frame and picks a device in one of three ways: a saved bond MAC, a fixed connect MAC
 * string, or a name filter that collects up to ten candidates and sorts them. A hit, a full
 * candidate list or a timeout stops the scan, and the FINISHED status triggers a coroutine that
 * finds the service, checks both characteristics, subscribes and starts the push thread. Update
 * sets the flags the coroutine waits on. A failed step, a SendDataAsync error or heartbeat silence
 * calls HandleConnectFail, which resets all state before another Connect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace BelraLio
{
    /// <summary>
    /// Each instance handles at most one connection attempt at a time, guarded by isConnectLocking
    /// and cleared in one place by ReinitAfterConnectFail.
    /// </summary>
    public class BleWinHelper : MonoBehaviour
    {
        /// <summary>广告 Service UUID 低 16 位（与 DLL <c>NotifyValidDevice</c> 的 Combined 粗筛一致）。</summary>
        public const ushort BleAdvertisedServiceUuid16 = 0xFFF0;

        /// <summary>工程缺省名称子串（大写，便于与 demo 笔杆 <c>WF1</c> 对照）；可与面板中的填为一致。</summary>
        public const string BleFilterNameKeyDefault = "WF";

        /// <summary>名称模式下扫描结束需已收集的候选（NativeWrap 侧上限，当前 DLL 编号 MAX_SCAN_TARGET_CANDIDATES=10，勿调大）。</summary>
        public const int MaxScanTargetCandidates = 10;

        /// <summary>旧示例名称：扫描结束后置于列表末尾（同名 RSSI 序在最后）。</summary>
        public const string LegacyDeviceNameSortLast = "Bbow_20210501";

        /// <summary>名称子串精筛（默认 <see cref="BleFilterNameKeyDefault"/>）：关=无大小写、无首尾空白差异（与 Bbow 白名单一样 <see cref="StringComparison.OrdinalIgnoreCase"/>）；开=严格按字面子串匹配。</summary>
        [Tooltip("关=关键字不区分大小写；开=严格按字面匹配。")]
        public bool bleFilterNameKeyCaseSensitive;

        /// <summary>仅在 <see cref="logBleVerbosePollStream"/> 为真时有效：关=只打「命中 / 粗筛未过广播帧」；开=把每一扫描包都打一行（易刷）。</summary>
        [Tooltip("仅当 logBleVerbosePollStream 开启时生效。")]
        public bool logAllBleAdvertisements;

        /// <summary>详细扫描流（每帧一条）：开=每次 Poll 详细日志（易刷屏）；关=关（推荐）。</summary>
        [Tooltip("开=每次 Poll 详细日志（易刷屏）；关=关（推荐）。")]
        public bool logBleVerbosePollStream;

        /// <summary>BLE·PollData 诊断：打印每帧从 DLL 队列排空的通知包数量（约 1 秒节流）；与「新格式命中 / ParseData」对照判断是否停在 Inbox 未进解析。</summary>
        [Header("BLE 诊断（PollData）")]
        [Tooltip("开=true：打印每帧从原生队列排空的通知包数量。")]
        public bool logBleDllInboxVerbose;

        /// <summary>须与 <see cref="logBleDllInboxVerbose"/> 同时开启：每收到一包打印一行（易刷屏）。</summary>
        [Tooltip("须与 logBleDllInboxVerbose 同时开启；每包一行（易刷屏）。")]
        public bool logBleDllInboxEachPacket;

        /// <summary>
        /// Set by Connect and cleared only by ReinitAfterConnectFail. It blocks a second Connect,
        /// lets Disconnect proceed, and decides whether HandleConnectFail raises
        /// OnConnectionFailed.
        /// </summary>
        private bool isConnectLocking;

        /// <summary>
        /// Update polls PollDevice only while this is true. The FINISHED branch clears it before
        /// completing the phase, so completion happens once.
        /// </summary>
        private bool isScanningDevices;

        /// <summary>
        /// Set by the coroutine after ScanServices and cleared by Update when PollService reports
        /// FINISHED. The coroutine yields frames until then.
        /// </summary>
        private bool isScanningServices;

        /// <summary>
        /// Same handshake as isScanningServices, for characteristic discovery.
        /// </summary>
        private bool isScanningCharacteristics;

        /// <summary>
        /// True only after a successful subscribe. It gates Write/WriteByte, the heartbeat check,
        /// the receive-time stamp and the SendDataAsync disconnect check.
        /// </summary>
        private bool isSubscribed;

        /// <summary>
        /// True while the subscribe coroutine runs. Disconnect refuses during this window, so the
        /// coroutine finishes or fails on its own.
        /// </summary>
        private bool isSubscribing;

        /// <summary>
        /// Holds the last error text seen, so Update logs a given message once instead of every
        /// frame.
        /// </summary>
        private string lastError;

        /// <summary>
        /// Stays null until a device is chosen. Once set, Update ignores further device updates,
        /// and the packet handler forwards only packets from this ID.
        /// </summary>
        [SerializeField]
        private string selectedDeviceId;


        /// <summary>
        /// targetService
        /// </summary>
        private string targetService = "{0000fff0-0000-1000-8000-00805f9b34fb}";

        /// <summary>
        /// targetCharacteristicsNotify
        /// </summary>
        private string targetCharacteristicsNotify = "{0000fff1-0000-1000-8000-00805f9b34fb}";

        /// <summary>
        /// targetCharacteristicsWrite
        /// </summary>
        private string targetCharacteristicsWrite = "{0000fff2-0000-1000-8000-00805f9b34fb}";

        /// <summary>
        /// Per-device string fields keyed by device ID: name, isConnectable ("True"/"False" from
        /// bool.ToString), rssi and rssiValid. Each DeviceUpdate flags only the fields it carries,
        /// so values build up across updates.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> deviceList = new Dictionary<string, Dictionary<string, string>>();

        private List<string> serviceList = new List<string>();

        private List<string> characteristicsList = new List<string>();

        /// <summary>
        /// A struct, so any change must be written back into the dictionary, as
        /// MaybeUpsertScanCandidate does.
        /// </summary>
        private struct ScanCandidateEntry
        {
            public string DeviceId;
            public string Name;

            /// <summary>
            /// Meaningful only when RssiValid is true; CompareScanCandidates treats an invalid
            /// value as int.MinValue.
            /// </summary>
            public int RssiDbm;

            public bool RssiValid;

            public bool IsConnectable;
        }

        /// <summary>
        /// Name-mode candidates, deduplicated by device ID. They are sorted and tried in order when
        /// the scan finishes.
        /// </summary>
        private readonly Dictionary<string, ScanCandidateEntry> _scanCandidatesById =
            new Dictionary<string, ScanCandidateEntry>();

        /// <summary>
        /// Realtime stamp taken in Connect; Update measures the scan timeout from it.
        /// </summary>
        private float _deviceScanPhaseStartTime;

        /// <summary>
        /// Ensures CompleteScanPhaseAndSubscribe runs once per attempt. Only ReinitAfterConnectFail
        /// clears it.
        /// </summary>
        private bool _scanPhaseCompletionScheduled;

        /// <summary>
        /// Connect replaces this with ResolveScanPhaseTimeoutSeconds before each scan.
        /// </summary>
        private float _scanPhaseTimeoutSeconds = DeviceScanPhaseDurationSeconds;

        /// <summary>
        /// 扫描"非强制需要关闭"的流程时长（秒）
        /// </summary>
        public const float DeviceScanPhaseDurationSeconds = 10f;

        /// <summary>
        /// Stamped after subscribe. LateUpdate waits one full heartbeat interval from here before
        /// checking for silence.
        /// </summary>
        private float _connectedTime = 0;

        /// <summary>
        /// Refreshed by the packet handler for packets from the selected device while subscribed.
        /// </summary>
        private float _receiveDataTime = 0;

        /// <summary>
        /// Heartbeat checking is off for any value of zero or below, including the default -1.
        /// </summary>
        private float _heartBeatInterval = -1;

        public string LogTag = "[BleWinHelper]";

        public bool bDebug = true;

        /// <summary>
        /// Receives true when a device ID was selected by the end of the scan.
        /// </summary>
        private Action<bool> OnScanEnded;

        private Action OnConnected;

        private Action OnConnectionFailed;

        /// <summary>
        /// 扫描/筛名用子串；默认 <see cref="BleFilterNameKeyDefault"/>。
        /// </summary>
        [Tooltip("名称精筛子串，默认 WF；可改为 WF_ 等。留空则仅能通过白名单全名命中（若允许）。")]
        public string bleFilterNameKey = BleFilterNameKeyDefault;

        /// <summary>
        /// 开=名称含 <see cref="bleFilterNameKey"/> 或名准确在 filters/deviceName 内；关=仅含关键字子串（不问 filters）。
        /// </summary>
        [Header("BLE 扫描")]
        [Tooltip(
            "开=名称含关键字或 filters 全名；关=仅关键字子串（受大小写开关影响）。")]
        public bool allowLegacyDeviceNameWhitelist = true;

        /// <summary>
        /// 名称模式：控制台表格式 BLE 日志（新进候选 + 结束总表）。
        /// </summary>
        [Tooltip("开=名称模式：新进候选一行 + 结束总表。关=不打。")]
        public bool logBleScanListEvents = true;

        /// <summary>
        /// DLL <c>o0NetIMU</c> 扫描：<see cref="BleApi.BleScanMode"/>。
        /// <see cref="BleApi.BleScanMode.DeviceInformationOnly"/> 时扫描期难按广播服务 UUID 过滤，无关设备 MAC 之类仍会 NotifyValidDevice；
        /// <see cref="BleApi.BleScanMode.Combined"/>（默认）仅通知明确广播 <c>0xFFF0</c> 或 DeviceInformation 带该服务的设备。
        /// </summary>
        [Tooltip("DLL：须非 DeviceInformationOnly 才能在扫描期按广播 0xFFF0 粗筛。")]
        public BleApi.BleScanMode bleDllScanMode = BleApi.BleScanMode.Combined;

        /// <summary>
        /// When on and a bond MAC is saved, name-mode and MAC-mode picks must also pass
        /// WinRtDeviceIdMatchesSavedBondMac.
        /// </summary>
        [Tooltip("已保存绑定 MAC 时，扫描设备须与存档一致（防误连）。")]
        public bool restrictConnectToSavedMacWhenBonded = true;

        /// <summary>
        /// When on and a bond MAC is saved, that match takes precedence over both name and MAC
        /// selection in Update.
        /// </summary>
        [Tooltip("有存档 MAC 时：扫描中按 MAC 立即命中，缩短超时。")]
        public bool enableFastReconnectBySavedMac = true;

        /// <summary>
        /// Clamped by ResolveScanPhaseTimeoutSeconds to between 0.5 and
        /// DeviceScanPhaseDurationSeconds.
        /// </summary>
        [Tooltip("存档 MAC 或 MAC 连接模式下的扫描最长秒数（找不到则结束）。")]
        public float fastReconnectScanMaxSeconds = 3f;

        /// <summary>
        /// valsaNia 组件（BLE筛选名称用字段SelectRowDeviceName）
        /// </summary>
        public ValsaNiaHelper valsaNiaHelper;

        /// <summary>
        /// BluetoothAim_SDK 组件（DeviceConfig.DeviceName 为蓝牙精筛用名字）
        /// </summary>
        public BluetoothAim_SDK bluetoothAim;

        /// <summary>
        /// Prefixes LogTag (for example "first: ") to every line.
        /// </summary>
        private void Log(string text)
        {
            ValsaNiaLogger.Log(this, LogTag + text);
        }

        private void Warn(string text)
        {
            ValsaNiaLogger.Log(this, LogTag + text);
        }

        void Error(string text)
        {
            ValsaNiaLogger.Log(this, LogTag + text);
        }


        /// <summary>
        /// Creates a child GameObject under the given helper, adds this component, and plugs its
        /// private methods into the BluetoothWindows delegates. Scan, connect and failure events
        /// are relayed back through lambdas. Call it once per BluetoothWindows, because each call
        /// adds a new handler to the static inbox event.
        /// </summary>
        public static BleWinHelper RegisterTo(
            ValsaNiaHelper _valsaNiaHelper,
            BluetoothWindows bluetoothWindows,
            string logTip = "first")
        {
            // The logTip suffix tells helpers apart, for example "BleWinHelper-first".
            GameObject gO = new GameObject("BleWinHelper-" + logTip);
            gO.transform.SetParent(_valsaNiaHelper.transform);
            BleWinHelper bleWinHelper = gO.AddComponent<BleWinHelper>();
            bleWinHelper.valsaNiaHelper = _valsaNiaHelper;
            bleWinHelper.bluetoothAim = _valsaNiaHelper.bluetoothAim;

            bleWinHelper.LogTag = logTip + ": ";
            bluetoothWindows.Connect = bleWinHelper.Connect;
            bluetoothWindows.Disconnect = bleWinHelper.Disconnect;
            bluetoothWindows.Write = bleWinHelper.Write;
            bluetoothWindows.WriteByte = bleWinHelper.WriteByte;

            bleWinHelper.OnScanEnded = (bSelectedDeviceId) =>
            {
                bluetoothWindows.OnScanEnded?.Invoke(bSelectedDeviceId);
            };
            bleWinHelper.OnConnected = () =>
            {
                bluetoothWindows.OnConnected?.Invoke();
            };
            bleWinHelper.OnConnectionFailed = () =>
            {
                bluetoothWindows.OnConnectionFailed?.Invoke();
            };

            // This inbox event is static and shared, so each helper filters by its own
            // selectedDeviceId.
            BleWinrtDllSharedInbox.PacketReceived += (deviceID, bytes) =>
            {
                // Only subscribed traffic refreshes the heartbeat clock; packets before subscribe
                // do not count.
                if (deviceID == bleWinHelper.selectedDeviceId && bleWinHelper.isSubscribed)
                {
                    bleWinHelper._receiveDataTime = Time.realtimeSinceStartup;
                }
                // Forwarding needs only an ID match, so any packet for the selected ID reaches
                // OnCharacteristicChanged.
                if (deviceID == bleWinHelper.selectedDeviceId)
                {
                    bluetoothWindows.OnCharacteristicChanged?.Invoke(deviceID, bytes);
                }
            };

            return bleWinHelper;
        }

        /// <summary>
        /// Interval in seconds. For example, 2 means that from 2 s after subscribe, any 2 s without
        /// a packet triggers HandleConnectFail in LateUpdate.
        /// </summary>
        public void SetHeartBeat(float interval)
        {
            _heartBeatInterval = interval;
        }

        void OnDestroy()
        {
            BleApi.Quit();
        }

        /// <summary>
        /// Order per frame: pump the shared inbox, drain device updates, drain services, drain
        /// characteristics, then check the DLL error text. The coroutine depends on this method to
        /// clear its wait flags.
        /// </summary>
        void Update()
        {
            // Pushed every frame so inspector toggles reach the static inbox before the pump runs.
            BleWinrtDllSharedInbox.VerboseLogPollDispatch = logBleDllInboxVerbose;
            BleWinrtDllSharedInbox.LogEachPacket = logBleDllInboxEachPacket;
            BleWinrtDllSharedInbox.PumpOncePerUnityFrame();

            BleApi.ScanStatus status;

            // 获取设备信息
            if (isScanningDevices)
            {
                // One struct is reused for every poll in the frame and filled by ref.
                var res = new BleApi.DeviceUpdate();
                // Drains every queued update this frame; the loop ends on the first status other
                // than AVAILABLE.
                do
                {
                    status = BleApi.PollDevice(ref res, false);
                    if (status == BleApi.ScanStatus.AVAILABLE)
                    {
                        // After a device is chosen, later updates are drained but ignored until
                        // FINISHED arrives.
                        if (selectedDeviceId == null)
                        {
                            // Guarantees the keys read just below exist, so the indexer cannot
                            // throw for a new ID.
                            EnsureDeviceListEntry(res.id);

                            // Only flagged fields are overwritten, so a name from an earlier
                            // advertisement survives later RSSI-only updates.
                            if (res.nameUpdated)
                                deviceList[res.id]["name"] = res.name;
                            if (res.isConnectableUpdated)
                                deviceList[res.id]["isConnectable"] = res.isConnectable.ToString();
                            if (res.rssiUpdated)
                            {
                                deviceList[res.id]["rssi"] = res.rssiDbm.ToString();
                                deviceList[res.id]["rssiValid"] = "True";
                            }

                            var deviceName = deviceList[res.id]["name"];
                            // Connectable once means connectable for the rest of this scan,
                            // because the recorded "True" is never set back to "False" by a later
                            // update.
                            var isConnectable = res.isConnectable || deviceList[res.id]["isConnectable"] == "True";

                            // The saved bond MAC path runs first for every update. A hit selects
                            // the device and skips both name and MAC handling.
                            if (TryFastSelectBySavedBondMac(res.id, isConnectable))
                            {
                                // 扫描中按存档 MAC 命中：跳过名称类日志
                            }
                            else if (valsaNiaHelper != null && valsaNiaHelper.GetIsConnectName())
                            {
                                var fineNames = GetFinePipeString();

                                // A device qualifies when its name passes the filter and, if
                                // restricted, its ID agrees with the saved bond MAC.
                                var qualifies = DeviceNamePassesFineFilter(deviceName, fineNames) &&
                                                WinRtDeviceIdMatchesSavedBondMac(res.id);

                                if (logBleVerbosePollStream &&
                                    ShouldEmitBleListStyleLog(logAllBleAdvertisements, qualifies, res, deviceName))
                                {
                                    LogBleVerbosePollStreamLineSdk(qualifies, deviceName, res.id, res, macMode: false);
                                }

                                // MaybeUpsertScanCandidate returns true only when a new ID is
                                // inserted, so the "new" log line prints once per device. Later
                                // updates refresh the entry silently.
                                if (qualifies && !string.IsNullOrWhiteSpace(deviceName) &&
                                    MaybeUpsertScanCandidate(res.id, deviceName.Trim(), isConnectable, res) &&
                                    logBleScanListEvents)
                                {
                                    LogBleScanNewCandidateLine(deviceName, res.id, res);
                                }
                            }
                            else if (!TryFastSelectByConnectMacStr(res.id, isConnectable) && logBleVerbosePollStream && logAllBleAdvertisements &&
                                     ShouldLogScanLine(res, deviceName))
                            {
                                LogBleVerbosePollStreamLineSdk(
                                    macMode: true,
                                    deviceName: deviceName,
                                    deviceId: res.id,
                                    res: res,
                                    qualifies: false);
                            }
                        }
                    }
                    else if (status == BleApi.ScanStatus.FINISHED)
                    {
                        // The flag is cleared before completing, so later frames stop polling and
                        // the completion guard is not the only protection.
                        isScanningDevices = false;
                        CompleteScanPhaseAndSubscribe();
                        break;
                    }
                } while (status == BleApi.ScanStatus.AVAILABLE);

                // 扫描超时结束（来自扫描"非强制需要关闭"的流程）
                if (isScanningDevices && selectedDeviceId == null)
                {
                    // Runs only while no device is chosen, because a chosen device has already
                    // requested a stop. For example, with a saved MAC and
                    // fastReconnectScanMaxSeconds 3, the stop is requested 3 s after Connect.
                    bool hitMax = _scanCandidatesById.Count >= MaxScanTargetCandidates;
                    bool hitTimeout =
                        Time.realtimeSinceStartup - _deviceScanPhaseStartTime >= _scanPhaseTimeoutSeconds;
                    if (hitMax || hitTimeout)
                        BleApi.StopDeviceScan();
                }
            }

            // 获取服务
            if (isScanningServices)
            {
                BleApi.Service res;
                do
                {
                    status = BleApi.PollService(out res, false);
                    if (status == BleApi.ScanStatus.AVAILABLE)
                    {
                        // Every reported UUID is kept; the coroutine searches the list once
                        // discovery finishes.
                        serviceList.Add(res.uuid);
                    }
                    else if (status == BleApi.ScanStatus.FINISHED)
                    {
                        isScanningServices = false;
                    }
                } while (status == BleApi.ScanStatus.AVAILABLE);
            }

            // 获取特征值
            if (isScanningCharacteristics)
            {
                BleApi.Characteristic res;
                do
                {
                    status = BleApi.PollCharacteristic(out res, false);
                    if (status == BleApi.ScanStatus.AVAILABLE)
                    {
                        Log("res.userDescription:" + res.userDescription + ",res.uuid:" + res.uuid);
                        // Stored as reported; the coroutine matches entries by exact string
                        // equality.
                        characteristicsList.Add(res.uuid);
                    }
                    else if (status == BleApi.ScanStatus.FINISHED)
                    {
                        isScanningCharacteristics = false;
                    }
                } while (status == BleApi.ScanStatus.AVAILABLE);
            }

            // 获取错误信息
            BleApi.ErrorMessage error;
            BleApi.GetError(out error);
            // Logs only when the text changes.
            if (lastError != error.msg)
            {
                Error(error.msg);
                lastError = error.msg;

                // 监听断线
                if (lastError != null && selectedDeviceId != null &&
                    lastError.Contains("SendDataAsync") && lastError.Contains(selectedDeviceId) && isSubscribed)
                {
                    HandleConnectFail();
                }
            }
        }

        private static string FormatScanDeviceNameForLog(string name)
        {
            // Blank or whitespace names are shown as "无广播名" so log columns stay filled.
            return string.IsNullOrWhiteSpace(name) ? "无广播名" : name.Trim();
        }

        /// <summary>
        /// Builds the filter description used in list-style log lines from the key, the case switch
        /// and whether the whitelist is allowed.
        /// </summary>
        private string BleListMetaDescription()
        {
            var key = string.IsNullOrEmpty(bleFilterNameKey) ? "(无，仅白名单)" : bleFilterNameKey;
            var cs = bleFilterNameKeyCaseSensitive ? "敏感" : "不敏感";
            if (!allowLegacyDeviceNameWhitelist)
                return $"仅关键字「{key}」({cs})";
            return $"关键字「{key}」({cs})或旧名";
        }

        private static string FormatRssiForLog(BleApi.DeviceUpdate res)
        {
            // Reports only the RSSI carried by this update; "—" appears even when an earlier
            // update had a value.
            return res.rssiUpdated ? $"{res.rssiDbm} dBm" : "—";
        }

        /// <summary>
        /// <paramref name="macMode"/>：<see cref="BluetoothApi_SDK.ConnectMacStr"/> 单过滤路径，表列为「名 / 扫到MAC / 目标MAC / RSSI」。
        /// 否则为名称含关键字 ± filters 路径，与 BleList 同款「广播 / 名 / MAC / RSSI」。
        /// </summary>
        private void LogBleVerbosePollStreamLineSdk(bool qualifies, string deviceName, string deviceId,
            BleApi.DeviceUpdate res, bool macMode)
        {
            // Logs the MAC suffix when the ID has one, otherwise the whole ID.
            string scanned = ExtractMacFromDeviceId(deviceId) ?? deviceId;
            string rssi = FormatRssiForLog(res);
            string nm = FormatScanDeviceNameForLog(deviceName);
            if (macMode)
            {
                // The target is normalized to upper-case hex digits so it can be compared by eye
                // with the scanned suffix.
                string target = string.IsNullOrEmpty(valsaNiaHelper?.GetConnectMacStr()) ? "—" : NormalizeMacHexDigitsSdk(valsaNiaHelper.GetConnectMacStr());
                Log($"BLE | MAC模式 | 未命中 | 名:{nm} | 扫到MAC:{scanned} | 目标MAC:{target} | RSSI:{rssi}");
                return;
            }

            var key = string.IsNullOrEmpty(bleFilterNameKey) ? "(无，仅白名单)" : bleFilterNameKey;
            var cs = bleFilterNameKeyCaseSensitive ? "敏感" : "不敏感";
            // Two formats: the raw stream shows the coarse filter and the candidate verdict, and
            // the list style shows the filter description.
            if (logAllBleAdvertisements)
                Log(
                    $"BLE | 粗:0x{BleAdvertisedServiceUuid16:X4} | 精:{(qualifies ? "候选" : "否")}" +
                    $"{(allowLegacyDeviceNameWhitelist ? "+白名单" : "/仅关键字「" + key + "」(" + cs + ")")} | 名:{nm} | MAC:{scanned} | RSSI:{rssi}");
            else
                Log(
                    $"BLE列表 | 0x{BleAdvertisedServiceUuid16:X4} | {BleListMetaDescription()} | 名:{nm} | MAC:{scanned} | RSSI:{rssi}");
        }

        /// <summary>
        /// Printed once per newly inserted name-mode candidate.
        /// </summary>
        private void LogBleScanNewCandidateLine(string deviceName, string deviceId, BleApi.DeviceUpdate res)
        {
            string scanned = ExtractMacFromDeviceId(deviceId) ?? deviceId;
            string rssi = FormatRssiForLog(res);
            string nm = FormatScanDeviceNameForLog(deviceName);
            Log(
                $"BLE列表·新进 | 0x{BleAdvertisedServiceUuid16:X4} | {BleListMetaDescription()} | 名:{nm} | MAC:{scanned} | RSSI:{rssi}");
        }

        /// <summary>
        /// Sorts with CompareScanCandidates, so the numbered rows are in the order
        /// TryPickDeviceFromSortedScanCandidates will try them.
        /// </summary>
        private void LogBleScanFinalSummary()
        {
            var rows = _scanCandidatesById.Values.ToList();
            rows.Sort(CompareScanCandidates);
            Log($"BLE列表·结束 | 共 {rows.Count} 台（{LegacyDeviceNameSortLast} 置尾 / 同名 RSSI 序）");
            for (int i = 0; i < rows.Count; i++)
            {
                var c = rows[i];
                string scanned = ExtractMacFromDeviceId(c.DeviceId) ?? c.DeviceId;
                string rssi = c.RssiValid ? $"{c.RssiDbm} dBm" : "—";
                Log(
                    $"  [{i + 1}] 名:{FormatScanDeviceNameForLog(c.Name)} | MAC:{scanned} | RSSI:{rssi} | 可连:{c.IsConnectable}");
            }
        }

        /// <summary>
        /// Rejects updates that carry nothing, and RSSI-only updates for a device that still has no
        /// cached name.
        /// </summary>
        private static bool ShouldLogScanLine(BleApi.DeviceUpdate res, string deviceNameCached)
        {
            if (!res.nameUpdated && !res.isConnectableUpdated && !res.rssiUpdated)
                return false;
            if (res.rssiUpdated && !res.nameUpdated && !res.isConnectableUpdated &&
                string.IsNullOrWhiteSpace(deviceNameCached))
                return false;
            return true;
        }

        /// <summary>
        /// 与 <paramref name="logAll"/> 模式一致：只打带名/可连/RSSI 的更新（跳过仅 RSSI 且仍无名的占位帧）。
        /// 精筛模式下：非 logAll 时只打匹配精筛所需的更新；logAll 时 <paramref name="passesFineFilter"/> 不参与过滤，只按合法更新打日志。
        /// </summary>
        private static bool ShouldEmitBleListStyleLog(
            bool logAll,
            bool passesFineFilter,
            BleApi.DeviceUpdate res,
            string deviceNameCached)
        {
            if (logAll)
                return ShouldLogScanLine(res, deviceNameCached);
            if (!passesFineFilter)
                return false;
            return res.nameUpdated || res.isConnectableUpdated;
        }

        /// <summary>
        /// 全名完整匹配（filters 与旧名、可选 filters）或名称含关键字子串；全名比较与 Bbow <c>OrdinalIgnoreCase</c> 对齐，不区分大小写。
        /// <paramref name="deviceName"/> 比较前去首尾空白。
        /// </summary>
        private bool DeviceNamePassesFineFilter(string deviceName, string pipeSeparatedLegacyNames)
        {
            if (string.IsNullOrWhiteSpace(deviceName))
                return false;
            string name = deviceName.Trim();
            var cmp = bleFilterNameKeyCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            if (!string.IsNullOrEmpty(bleFilterNameKey) && name.IndexOf(bleFilterNameKey, cmp) >= 0)
                return true;

            if (!allowLegacyDeviceNameWhitelist)
                return false;
            if (string.IsNullOrWhiteSpace(pipeSeparatedLegacyNames))
                return false;

            foreach (var raw in pipeSeparatedLegacyNames.Split('|'))
            {
                if (string.Equals(raw.Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 名称筛选管道文本：优先界面 <see cref="ValsaNiaHelper.GetFilters"/>；否则 <see cref="BluetoothAim_SDK.DeviceConfig"/><c>.deviceName</c>（DemoSetting 缺省）。
        /// </summary>
        private string GetFinePipeString()
        {
            if (valsaNiaHelper == null || bluetoothAim == null || bluetoothAim.deviceConfig == null)
                return "";
            if (!string.IsNullOrEmpty(valsaNiaHelper.GetFilters()))
                return valsaNiaHelper.GetFilters();
            return bluetoothAim.deviceConfig.deviceName;
        }

        /// <summary>
        /// DeviceId 如 Nds0-60553266FD32，日志里只打 MAC。
        /// </summary>
        private static string ExtractMacFromDeviceId(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
                return null;
            int dash = deviceId.LastIndexOf('-');
            if (dash >= 0 && dash < deviceId.Length - 1)
                return deviceId.Substring(dash + 1);
            return deviceId;
        }

        /// <summary>
        /// 去掉冒号后只保留十六进制字符，便于比较。
        /// </summary>
        private static string NormalizeMacHexDigitsSdk(string mac)
        {
            if (string.IsNullOrEmpty(mac))
                return "";
            return new string(mac.Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        }

        /// <summary>
        /// 已保存绑定 MAC 时，扫描到的设备 ID 后缀 MAC 须与存档一致（防止与其它 WF 笔杆误连）。
        /// </summary>
        private bool WinRtDeviceIdMatchesSavedBondMac(string winRtDeviceId)
        {
            if (!restrictConnectToSavedMacWhenBonded || bluetoothAim == null)
                return true;
            if (!bluetoothAim.TryGetSavedBondMac(out var saved))
                return true;
            var devMac = NormalizeMacHexDigitsSdk(ExtractMacFromDeviceId(winRtDeviceId) ?? "");
            var wantMac = NormalizeMacHexDigitsSdk(saved);
            if (string.IsNullOrEmpty(devMac) || string.IsNullOrEmpty(wantMac))
                return true;
            return devMac.Contains(wantMac) || wantMac.Contains(devMac);
        }

        /// <summary>
        /// Strict counterpart used by the fast path: an empty side returns false, so only a real
        /// MAC can trigger a fast select.
        /// </summary>
        private static bool SavedMacMatchesWinRtDeviceId(string savedMac, string deviceId)
        {
            var devMac = NormalizeMacHexDigitsSdk(ExtractMacFromDeviceId(deviceId) ?? "");
            var wantMac = NormalizeMacHexDigitsSdk(savedMac);
            if (string.IsNullOrEmpty(devMac) || string.IsNullOrEmpty(wantMac))
                return false;
            return devMac.Contains(wantMac) || wantMac.Contains(devMac);
        }

        /// <summary>
        /// 扫描阶段：命中已保存绑定 MAC 时立刻选中，停止扫描并按 <see cref="ResolveScanPhaseTimeoutSeconds"/> 收尾（多为 1～3 秒内连上）。
        /// 需已加载带绑定的 <see cref="BluetoothAim_SDK.DeviceConfig"/>（如 saveDeviceName 非 null）。
        /// </summary>
        private bool TryFastSelectBySavedBondMac(string deviceId, bool isConnectable)
        {
            if (!enableFastReconnectBySavedMac || !isConnectable || bluetoothAim == null)
                return false;
            if (!bluetoothAim.TryGetSavedBondMac(out var saved))
                return false;
            if (!SavedMacMatchesWinRtDeviceId(saved, deviceId))
                return false;

            selectedDeviceId = deviceId;
            BleApi.StopDeviceScan();
            if (logBleScanListEvents || bDebug)
                Log($"BLE·快速重连 | 存档 MAC 命中（{NormalizeMacHexDigitsSdk(saved)}），等待 FINISHED 后建链。");
            return true;
        }

        /// <summary>
        /// MAC 连接模式（非名称模式）：扫描阶段用设备 ID 后缀 MAC 与 <c>valsaNiaHelper.GetConnectMacStr()</c> 匹配，命中即提前选定，缩短扫描耗时。
        /// </summary>
        private bool TryFastSelectByConnectMacStr(string deviceId, bool isConnectable)
        {
            if (valsaNiaHelper == null || valsaNiaHelper.GetIsConnectName() || !isConnectable)
                return false;

            string want = NormalizeMacHexDigitsSdk(valsaNiaHelper.GetConnectMacStr());
            string dev = NormalizeMacHexDigitsSdk(ExtractMacFromDeviceId(deviceId) ?? "");
            if (string.IsNullOrEmpty(want) || string.IsNullOrEmpty(dev))
                return false;
            if (!want.Contains(dev))
                return false;
            if (!WinRtDeviceIdMatchesSavedBondMac(deviceId))
                return false;

            selectedDeviceId = deviceId;
            BleApi.StopDeviceScan();
            Log($"BLE·MAC模式 | 命中目标 MAC（{dev}），等待 FINISHED 后建链。");
            return true;
        }

        /// <summary>
        /// 本轮扫描有存档绑定 MAC 或外部固定 <c>ConnectMacStr</c> 时，用短超时（<see cref="fastReconnectScanMaxSeconds"/>，不超过 <see cref="DeviceScanPhaseDurationSeconds"/>）；否则仍用 <see cref="DeviceScanPhaseDurationSeconds"/>。
        /// </summary>
        private float ResolveScanPhaseTimeoutSeconds()
        {
            if (enableFastReconnectBySavedMac && bluetoothAim != null &&
                bluetoothAim.TryGetSavedBondMac(out _))
            {
                return Mathf.Min(DeviceScanPhaseDurationSeconds, Mathf.Max(0.5f, fastReconnectScanMaxSeconds));
            }

            if (valsaNiaHelper != null && !valsaNiaHelper.GetIsConnectName() &&
                !string.IsNullOrWhiteSpace(valsaNiaHelper.GetConnectMacStr()))
            {
                return Mathf.Min(DeviceScanPhaseDurationSeconds, Mathf.Max(0.5f, fastReconnectScanMaxSeconds));
            }

            return DeviceScanPhaseDurationSeconds;
        }

        /// <summary>
        /// Final gate for a sorted candidate: it must be connectable, have a non-blank name, pass
        /// the name filter with the current pipe text, and pass the bond MAC check.
        /// </summary>
        private bool TrySelectDevice(string filterNames, string deviceName, bool isConnectable, string deviceId)
        {
            if (!isConnectable || string.IsNullOrWhiteSpace(deviceName))
                return false;
            // 过滤关键字（filters 与旧名子串、可选 filters 子串）

            if (!DeviceNamePassesFineFilter(deviceName, filterNames))
            {
                return false;
            }

            if (!WinRtDeviceIdMatchesSavedBondMac(deviceId))
                return false;

            selectedDeviceId = deviceId;
            // Called after FINISHED has cleared isScanningDevices, so this returns at once without
            // touching BleApi.
            StopDeviceScan();

            Log("匹配设备 [名称模式] " + FormatScanDeviceNameForLog(deviceName) + " | MAC:" +
                (ExtractMacFromDeviceId(deviceId) ?? deviceId));
            return true;
        }

        /// <summary>
        /// New IDs get empty or "False" defaults so the indexers in Update never throw. Existing
        /// entries missing the RSSI keys are backfilled.
        /// </summary>
        private void EnsureDeviceListEntry(string id)
        {
            if (!deviceList.ContainsKey(id))
            {
                deviceList[id] = new Dictionary<string, string>
                {
                    ["name"] = "",
                    ["isConnectable"] = "False",
                    ["rssi"] = "",
                    ["rssiValid"] = "False"
                };
                return;
            }

            var d = deviceList[id];
            if (!d.ContainsKey("rssi"))
                d["rssi"] = "";
            if (!d.ContainsKey("rssiValid"))
                d["rssiValid"] = "False";
        }

        /// <summary>
        /// 名称精筛模式下按设备 ID 去重，按名写入候选表（最多 <see cref="MaxScanTargetCandidates"/> 个，与 NativeWrap 侧 Algorithm 5.2 TargetMax 一致）。
        /// 达到上限后立即请求停止扫描，<c>FINISHED</c> 处统一排序并连接。
        /// </summary>
        private bool MaybeUpsertScanCandidate(string deviceId, string nameTrimmed, bool isConnectable,
            BleApi.DeviceUpdate res)
        {
            if (_scanCandidatesById.TryGetValue(deviceId, out var ex))
            {
                ex.Name = nameTrimmed;
                ex.IsConnectable = isConnectable || ex.IsConnectable;
                if (res.rssiUpdated)
                {
                    ex.RssiDbm = res.rssiDbm;
                    ex.RssiValid = true;
                }

                // Required write-back, since ex is a copy of the struct.
                _scanCandidatesById[deviceId] = ex;
                return false;
            }

            if (_scanCandidatesById.Count >= MaxScanTargetCandidates)
                return false;

            // RssiDbm is stored even when this update carries no RSSI; RssiValid records whether
            // it counts.
            _scanCandidatesById[deviceId] = new ScanCandidateEntry
            {
                DeviceId = deviceId,
                Name = nameTrimmed,
                IsConnectable = isConnectable,
                RssiDbm = res.rssiDbm,
                RssiValid = res.rssiUpdated
            };

            if (_scanCandidatesById.Count >= MaxScanTargetCandidates)
                BleApi.StopDeviceScan();

            return true;
        }

        /// <summary>
        /// Order: non-legacy names before the legacy name, then ordinal name, then stronger RSSI
        /// first, with invalid RSSI last. For example, a=-50 and b=-70 give (-70).CompareTo(-50) =
        /// -1, so a comes first.
        /// </summary>
        private static int CompareScanCandidates(ScanCandidateEntry a, ScanCandidateEntry b)
        {
            bool aLast = string.Equals(a.Name?.Trim(), LegacyDeviceNameSortLast, StringComparison.Ordinal);
            bool bLast = string.Equals(b.Name?.Trim(), LegacyDeviceNameSortLast, StringComparison.Ordinal);
            if (aLast != bLast)
                return aLast ? 1 : -1;

            int byName = string.Compare(a.Name, b.Name, StringComparison.Ordinal);
            if (byName != 0)
                return byName;

            int ra = a.RssiValid ? a.RssiDbm : int.MinValue;
            int rb = b.RssiValid ? b.RssiDbm : int.MinValue;
            return rb.CompareTo(ra);
        }

        /// <summary>
        /// Tries candidates in sorted order and stops at the first one TrySelectDevice accepts. If
        /// none passes, selectedDeviceId stays null and the coroutine fails the attempt.
        /// </summary>
        private void TryPickDeviceFromSortedScanCandidates()
        {
            if (valsaNiaHelper == null || !valsaNiaHelper.GetIsConnectName())
                return;
            var filterNames = GetFinePipeString();
            var ordered = _scanCandidatesById.Values.ToList();
            ordered.Sort(CompareScanCandidates);
            if (ordered.Count > 0)
                Log($"扫描结束：从候选列表按序尝试连接 [名称模式]（{LegacyDeviceNameSortLast} 置尾 / 同名 RSSI）。");

            foreach (var c in ordered)
            {
                if (TrySelectDevice(filterNames, c.Name, c.IsConnectable, c.DeviceId))
                    return;
            }
        }

        /// <summary>
        /// Runs once per attempt: summary log, name-mode pick, coroutine start, then OnScanEnded.
        /// StartCoroutine runs the coroutine up to its first yield immediately. So with no device,
        /// HandleConnectFail and OnConnectionFailed fire before OnScanEnded(false).
        /// </summary>
        private void CompleteScanPhaseAndSubscribe()
        {
            if (_scanPhaseCompletionScheduled)
                return;
            _scanPhaseCompletionScheduled = true;

            if (logBleScanListEvents && valsaNiaHelper != null && valsaNiaHelper.GetIsConnectName())
                LogBleScanFinalSummary();

            if (selectedDeviceId == null && valsaNiaHelper != null && valsaNiaHelper.GetIsConnectName())
                TryPickDeviceFromSortedScanCandidates();

            StartCoroutine(ScanServiceAndCharacteristicsToSubscribe());

            Log(" ScanStatus FINISHED ！");
            OnScanEnded?.Invoke(selectedDeviceId != null);
        }

        /// <summary>
        /// Runs after Update, so packets pumped this frame have already refreshed _receiveDataTime.
        /// Checking starts one interval after subscribe, then fails when the last packet is older
        /// than the interval.
        /// </summary>
        private void LateUpdate()
        {
            // 监听超时断线
            if (_heartBeatInterval > 0 && isSubscribed && Time.realtimeSinceStartup - _connectedTime >= _heartBeatInterval)
            {
                if (Time.realtimeSinceStartup - _receiveDataTime >= _heartBeatInterval)
                {
                    HandleConnectFail();
                }
            }
        }

        /// <summary>
        /// Refuses while an attempt or scan is active. Otherwise it clears all state, sets the DLL
        /// scan mode, starts the scan, sets the timer and timeout, and logs which selection mode
        /// will apply.
        /// </summary>
        private bool Connect()
        {
            if (isConnectLocking || isScanningDevices)
            {
                Warn("Connect Invalid, because is in connect.");
                return false;
            }

            // 在开始扫描前，先重置连接状态
            ReinitAfterConnectFail();

            // 设置 DLL 扫描模式
            if (bleDllScanMode == BleApi.BleScanMode.DeviceInformationOnly)
                Warn("BleDllScanMode=DeviceInformationOnly：扫描期难以按广播 0xFFF0 过滤无关设备，建议 Combined 或 AdvertisementWatcherFff0。");
            // The mode must be set before StartDeviceScan so the scan uses it.
            BleApi.SetBleScanMode(bleDllScanMode);

            // 扫描设备
            BleApi.StartDeviceScan();
            isConnectLocking = true;
            isScanningDevices = true;
            _deviceScanPhaseStartTime = Time.realtimeSinceStartup;
            // Resolved per attempt because a bond MAC or the connect string may have changed since
            // the last scan.
            _scanPhaseTimeoutSeconds = ResolveScanPhaseTimeoutSeconds();
            bool fineByName = valsaNiaHelper != null && valsaNiaHelper.GetIsConnectName();
            string keyDesc = string.IsNullOrEmpty(bleFilterNameKey) ? "（无子串，仅白名单）" : bleFilterNameKey;
            string caseDesc = bleFilterNameKeyCaseSensitive ? "区分大小写" : "不区分大小写";
            if (enableFastReconnectBySavedMac && bluetoothAim != null && bluetoothAim.TryGetSavedBondMac(out var savedMacForScan))
            {
                Log(
                    $"开始扫描：存档 MAC（{NormalizeMacHexDigitsSdk(savedMacForScan)}）优先快速匹配（≤{_scanPhaseTimeoutSeconds:0.#}s）。");
            }
            else if (!fineByName)
            {
                Log(
                    $"开始扫描：[MAC 模式] 匹配 GetConnectMacStr（≤{_scanPhaseTimeoutSeconds:0.#}s）。");
            }
            else
            {
                Log(
                    $"开始扫描：[名称模式] 0x{BleAdvertisedServiceUuid16:X4} +「{keyDesc}」（{caseDesc}）；最长 {_scanPhaseTimeoutSeconds:0.#}s，最多 {MaxScanTargetCandidates} 台候选。");
            }

            return true;
        }

        /// <summary>
        /// Does nothing when no scan is active; otherwise it stops the DLL scan and clears the
        /// flag.
        /// </summary>
        private void StopDeviceScan()
        {
            if (!isScanningDevices)
                return;

            BleApi.StopDeviceScan();
            isScanningDevices = false;
            Log("Stop DeviceScan！");
        }

        /// <summary>
        /// Subscribe sequence: require a selected ID, discover services and wait for Update to
        /// clear the flag, require targetService, then discover characteristics and require both
        /// notify and write. Each failure calls HandleConnectFail, reports an error and ends.
        /// </summary>
        private IEnumerator ScanServiceAndCharacteristicsToSubscribe()
        {
            isSubscribing = true;
            if (selectedDeviceId == null)
            {
                HandleConnectFail();
                valsaNiaHelper?.InvokeOnBluetoothError(BluetoothError.Unknown, "选择设备 DeviceId 不存在！");
                yield break;
            }
            else
            {
                Log("SelectedDeviceId OK");
            }

            // 扫描服务
            BleApi.ScanServices(selectedDeviceId);
            isScanningServices = true;
            serviceList.Clear();
            // One frame per iteration; this loop ends only when Update polls FINISHED.
            while (isScanningServices)
            {
                yield return null;
            }
            bool _isTargetService = false;
            foreach (var _service in serviceList)
            {
                if (_service == targetService)
                {
                    _isTargetService = true;
                    Log("FindTargetService OK");
                    break;
                }
            }
            if (false == _isTargetService)
            {
                HandleConnectFail();
                valsaNiaHelper?.InvokeOnBluetoothError(BluetoothError.Unknown, "目标设备服务 service 不存在！");
                yield break;
            }


            // 扫描特征值
            BleApi.ScanCharacteristics(selectedDeviceId, targetService);
            isScanningCharacteristics = true;
            characteristicsList.Clear();
            while (isScanningCharacteristics)
            {
                yield return null;
            }
            bool _findTargetCharacteristicsNotify = false;
            bool _findTargetCharacteristicsWrite = false;
            foreach (var _characteristic in characteristicsList)
            {
                if (_characteristic == targetCharacteristicsNotify)
                {
                    _findTargetCharacteristicsNotify = true;
                }
                else if (_characteristic == targetCharacteristicsWrite)
                {
                    _findTargetCharacteristicsWrite = true;
                }
            }
            // Both characteristics are required, because reads use notify and Write/WriteByte use
            // the write UUID.
            if (false == _findTargetCharacteristicsNotify ||
                false == _findTargetCharacteristicsWrite)
            {
                HandleConnectFail();
                valsaNiaHelper?.InvokeOnBluetoothError(BluetoothError.Unknown, "目标设备特征值 Characteristics 不存在！");
                yield break;
            }

            // 蓝牙订阅特征
            BleApi.SubscribeCharacteristic(selectedDeviceId, targetService, targetCharacteristicsNotify, false);
            isSubscribed = true;
            isSubscribing = false;

            // 建连成功，启动底层 DLL 推包线程
            BleApi.StartBlePushThread();

            Log("SubscribeCharacteristicNotify OK");

            // Starts the heartbeat grace period before OnConnected runs.
            _connectedTime = Time.realtimeSinceStartup;
            OnConnected?.Invoke();
        }

        /// <summary>
        /// Stops the push thread, disconnects the chosen device, then resets state. The lock is
        /// read before the reset clears it, so OnConnectionFailed fires only if an attempt was
        /// active; a second failure right after the reset stays silent.
        /// </summary>
        private void HandleConnectFail()
        {
            BleApi.StopBlePushThread();

            if (selectedDeviceId != null)
                BleApi.Disconnect(selectedDeviceId);

            bool _isConnectLocking = isConnectLocking;

            ReinitAfterConnectFail();

            if (_isConnectLocking)
                OnConnectionFailed?.Invoke();
        }

        /// <summary>
        /// Clears every flag, the selection, the completion guard and all lists. It does not touch
        /// lastError, the heartbeat interval or the timestamps.
        /// </summary>
        private void ReinitAfterConnectFail()
        {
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

        /// <summary>
        /// Returns false until subscribed. The text is ASCII-encoded, so characters outside ASCII
        /// become '?'. It is copied into a 512-byte buffer whose size is the encoded length.
        /// </summary>
        private bool Write(string text)
        {
            if (!isSubscribed)
                return false;

            var buffer = System.Text.Encoding.ASCII.GetBytes(text);

            var data = new BleApi.BLEData();
            data.buf = new byte[512];
            data.size = (short)buffer.Length;
            data.deviceId = selectedDeviceId;
            data.serviceUuid = targetService;
            data.characteristicUuid = targetCharacteristicsWrite;
            for (int i = 0; i < buffer.Length; ++i)
            {
                data.buf[i] = buffer[i];
            }
            BleApi.SendData(in data, false);

            return true;
        }

        /// <summary>
        /// Same framing as Write with raw bytes and no encoding step.
        /// </summary>
        private bool WriteByte(byte[] payload)
        {
            if (!isSubscribed)
                return false;

            var data = new BleApi.BLEData();
            data.buf = new byte[512];
            data.size = (short)payload.Length;
            data.deviceId = selectedDeviceId;
            data.serviceUuid = targetService;
            data.characteristicUuid = targetCharacteristicsWrite;
            for (int i = 0; i < payload.Length; ++i)
                data.buf[i] = payload[i];
            BleApi.SendData(in data, false);

            Log("Write(byte[])");

            return true;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns></returns>
        bool Disconnect()
        {
            if (!isConnectLocking)
            {
                Warn("Disconnect Invalid, because not in connect.");
                return false;
            }
            if (isSubscribing)
            {
                Warn("Disconnect Invalid, because is subscribing.");
                return false;
            }

            BleApi.StopBlePushThread();

            if (isScanningDevices)
                StopDeviceScan();
            if (selectedDeviceId != null)
                BleApi.Disconnect(selectedDeviceId);

            ReinitAfterConnectFail();

            Log("Disconnect OK");

            return true;
        }

    }
}
