// Stand-in for the BLE DLL's BleApi wrapper (global namespace; the project's fork of BleWinrtDll, called
// "o0NetIMU" in its comments): a simulated radio instead of WinRT. The game polls it as it polls the DLL: a
// device scan (StartDeviceScan, PollDevice, StopDeviceScan, then FINISHED), service and characteristic
// discovery (ScanServices/PollService, ScanCharacteristics/PollCharacteristic, both finished at once), a notify
// subscription, a queue of notify packets (PollData) and writes (SendData); GetError gives the last error text.
// Every simulated device offers service {0000fff0-0000-1000-8000-00805f9b34fb} with the notify characteristic
// ...fff1... and the write characteristic ...fff2.... The scan modes other than DeviceInformationOnly report
// only devices that advertise FFF0.
// Control API for the start and the tests:
//   AddDevice(id, name, rssiDbm = -60, advertisesFff0 = true): puts a device in range (or updates it); a running
//       scan reports it. The game reads the MAC from the part of the id after the last '-'
//       (e.g. "Nds0-60553266FD32").
//   RemoveDevice(id): takes it out of range; its connection drops, and writes to it fail with a
//       "SendDataAsync" error naming the id.
//   Notify(id, bytes): the device sends a packet (at most 512 bytes) on FFF1. It is queued for PollData while
//       the device is subscribed and the push thread runs; returns whether it was queued.
//   WriteLog: every accepted SendData as (deviceId, characteristicUuid, data), oldest first.
//   Reset(): forgets the devices, the queues, the write log and the last error.
using System;
using System.Collections.Generic;
using System.Threading;

public static class BleApi
{
    public enum ScanStatus
    {
        PROCESSING,
        AVAILABLE,
        FINISHED,
    }

    public enum BleScanMode
    {
        DeviceInformationOnly,
        Combined,
        AdvertisementWatcherFff0,
    }

    public struct DeviceUpdate
    {
        public string id;
        public bool isConnectable;
        public bool isConnectableUpdated;
        public string name;
        public bool nameUpdated;
        public int rssiDbm;
        public bool rssiUpdated;
    }

    public struct Service
    {
        public string uuid;
    }

    public struct Characteristic
    {
        public string uuid;
        public string userDescription;
    }

    public struct BLEData
    {
        public byte[] buf;
        public short size;
        public string deviceId;
        public string serviceUuid;
        public string characteristicUuid;
    }

    public struct ErrorMessage
    {
        public string msg;
    }

    sealed class Device
    {
        public string Name;
        public int Rssi;
        public bool Fff0;
        public bool Connected;
        public bool Subscribed;
    }

    const string ServiceFff0 = "{0000fff0-0000-1000-8000-00805f9b34fb}";
    const string NotifyFff1 = "{0000fff1-0000-1000-8000-00805f9b34fb}";
    const string WriteFff2 = "{0000fff2-0000-1000-8000-00805f9b34fb}";
    const string NoError = "Ok";

    static readonly object s_Lock = new object();
    static readonly Dictionary<string, Device> s_Devices = new Dictionary<string, Device>();
    static readonly Queue<DeviceUpdate> s_DeviceUpdates = new Queue<DeviceUpdate>();
    static readonly Queue<Service> s_Services = new Queue<Service>();
    static readonly Queue<Characteristic> s_Characteristics = new Queue<Characteristic>();
    static readonly Queue<BLEData> s_Data = new Queue<BLEData>();
    static BleScanMode s_ScanMode = BleScanMode.Combined;
    static bool s_Scanning;
    static bool s_Pushing;
    static string s_Error = NoError;

    public static readonly List<(string deviceId, string characteristicUuid, byte[] data)> WriteLog =
        new List<(string deviceId, string characteristicUuid, byte[] data)>();

    public static void AddDevice(string id, string name, int rssiDbm = -60, bool advertisesFff0 = true)
    {
        lock (s_Lock)
        {
            if (!s_Devices.TryGetValue(id, out Device d)) s_Devices[id] = d = new Device();
            d.Name = name;
            d.Rssi = rssiDbm;
            d.Fff0 = advertisesFff0;
            if (s_Scanning) Advertise(id, d);
        }
    }

    public static void RemoveDevice(string id)
    {
        lock (s_Lock)
        {
            s_Devices.Remove(id);
        }
    }

    public static bool Notify(string id, byte[] packet)
    {
        lock (s_Lock)
        {
            if (!s_Pushing || !s_Devices.TryGetValue(id, out Device d) || !d.Connected || !d.Subscribed) return false;
            BLEData data = new BLEData { buf = new byte[512], size = (short)packet.Length, deviceId = id, serviceUuid = ServiceFff0, characteristicUuid = NotifyFff1 };
            Array.Copy(packet, data.buf, packet.Length);
            s_Data.Enqueue(data);
            Monitor.PulseAll(s_Lock);
            return true;
        }
    }

    public static void Reset()
    {
        lock (s_Lock)
        {
            Quit();
            s_Devices.Clear();
            WriteLog.Clear();
            s_Error = NoError;
            s_ScanMode = BleScanMode.Combined;
        }
    }

    public static void SetBleScanMode(BleScanMode mode)
    {
        lock (s_Lock) s_ScanMode = mode;
    }

    public static void StartDeviceScan()
    {
        lock (s_Lock)
        {
            s_Scanning = true;
            s_DeviceUpdates.Clear();
            foreach (KeyValuePair<string, Device> d in s_Devices) Advertise(d.Key, d.Value);
        }
    }

    static void Advertise(string id, Device d)
    {
        if (s_ScanMode != BleScanMode.DeviceInformationOnly && !d.Fff0) return;
        s_DeviceUpdates.Enqueue(new DeviceUpdate
        {
            id = id,
            name = d.Name,
            nameUpdated = true,
            isConnectable = true,
            isConnectableUpdated = true,
            rssiDbm = d.Rssi,
            rssiUpdated = true,
        });
        Monitor.PulseAll(s_Lock);
    }

    public static ScanStatus PollDevice(ref DeviceUpdate device, bool block)
    {
        lock (s_Lock)
        {
            while (block && s_Scanning && s_DeviceUpdates.Count == 0) Monitor.Wait(s_Lock);
            if (s_DeviceUpdates.Count > 0)
            {
                device = s_DeviceUpdates.Dequeue();
                return ScanStatus.AVAILABLE;
            }
            return s_Scanning ? ScanStatus.PROCESSING : ScanStatus.FINISHED;
        }
    }

    public static void StopDeviceScan()
    {
        lock (s_Lock)
        {
            s_Scanning = false;
            Monitor.PulseAll(s_Lock);
        }
    }

    // Connects to the device and lists its services.
    public static void ScanServices(string deviceId)
    {
        lock (s_Lock)
        {
            s_Services.Clear();
            if (!s_Devices.TryGetValue(deviceId, out Device d))
            {
                s_Error = "ScanServices: device " + deviceId + " not found";
                return;
            }
            d.Connected = true;
            s_Services.Enqueue(new Service { uuid = ServiceFff0 });
        }
    }

    public static ScanStatus PollService(out Service service, bool block)
    {
        lock (s_Lock)
        {
            service = default;
            if (s_Services.Count == 0) return ScanStatus.FINISHED;
            service = s_Services.Dequeue();
            return ScanStatus.AVAILABLE;
        }
    }

    public static void ScanCharacteristics(string deviceId, string serviceId)
    {
        lock (s_Lock)
        {
            s_Characteristics.Clear();
            if (!s_Devices.TryGetValue(deviceId, out Device d) || !d.Connected || serviceId != ServiceFff0)
            {
                s_Error = "ScanCharacteristics: service " + serviceId + " of device " + deviceId + " not found";
                return;
            }
            s_Characteristics.Enqueue(new Characteristic { uuid = NotifyFff1, userDescription = "notify" });
            s_Characteristics.Enqueue(new Characteristic { uuid = WriteFff2, userDescription = "write" });
        }
    }

    public static ScanStatus PollCharacteristic(out Characteristic characteristic, bool block)
    {
        lock (s_Lock)
        {
            characteristic = default;
            if (s_Characteristics.Count == 0) return ScanStatus.FINISHED;
            characteristic = s_Characteristics.Dequeue();
            return ScanStatus.AVAILABLE;
        }
    }

    public static bool SubscribeCharacteristic(string deviceId, string serviceId, string characteristicId, bool block)
    {
        lock (s_Lock)
        {
            if (!s_Devices.TryGetValue(deviceId, out Device d) || !d.Connected || serviceId != ServiceFff0 || characteristicId != NotifyFff1)
            {
                s_Error = "SubscribeCharacteristic: " + characteristicId + " of device " + deviceId + " not found";
                return false;
            }
            d.Subscribed = true;
            return true;
        }
    }

    public static void StartBlePushThread()
    {
        lock (s_Lock) s_Pushing = true;
    }

    public static void StopBlePushThread()
    {
        lock (s_Lock) s_Pushing = false;
    }

    public static bool PollData(out BLEData data, bool block)
    {
        lock (s_Lock)
        {
            while (block && s_Data.Count == 0) Monitor.Wait(s_Lock);
            data = s_Data.Count > 0 ? s_Data.Dequeue() : default;
            return data.buf != null;
        }
    }

    public static bool SendData(in BLEData data, bool block)
    {
        lock (s_Lock)
        {
            if (!s_Devices.TryGetValue(data.deviceId, out Device d) || !d.Connected)
            {
                s_Error = "SendDataAsync: device " + data.deviceId + " is not connected";
                return false;
            }
            byte[] bytes = new byte[data.size];
            Array.Copy(data.buf, bytes, data.size);
            WriteLog.Add((data.deviceId, data.characteristicUuid, bytes));
            return true;
        }
    }

    public static void Disconnect(string deviceId)
    {
        lock (s_Lock)
        {
            if (!s_Devices.TryGetValue(deviceId, out Device d)) return;
            d.Connected = false;
            d.Subscribed = false;
        }
    }

    public static void GetError(out ErrorMessage buf)
    {
        lock (s_Lock) buf = new ErrorMessage { msg = s_Error };
    }

    // Ends every scan and connection, as the DLL does when the game closes it.
    public static void Quit()
    {
        lock (s_Lock)
        {
            s_Scanning = false;
            s_Pushing = false;
            s_DeviceUpdates.Clear();
            s_Services.Clear();
            s_Characteristics.Clear();
            s_Data.Clear();
            foreach (Device d in s_Devices.Values)
            {
                d.Connected = false;
                d.Subscribed = false;
            }
            Monitor.PulseAll(s_Lock);
        }
    }
}
