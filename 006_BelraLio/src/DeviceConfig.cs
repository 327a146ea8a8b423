namespace BelraLio
{
    /// <summary>
    /// What the SDK looks for and says to a device. deviceName is the name whitelist ('|'-separated
    /// whole names) that BleWinHelper's name mode uses when no filters are set.
    /// </summary>
    public class DeviceConfig
    {
        public string deviceName = "HOUYI Pro | ARTEMIS Pro | Pistol | Pistol M9 | APOLLO | Pistol M17 | Rifle M416";

        // ASCII commands written to the device's write characteristic (fff2). The checkout does not
        // show the firmware's command set; these are this project's, and a simulated device (the
        // start or a test, through BleApi) answers them: battery with [percent, 10], device info
        // with ['^', type, platform], the sensors by starting or stopping their packets.
        public const string CmdBattery = "b";
        public const string CmdDeviceInfo = "^";
        public const string CmdOpen9Axis = "r1";
        public const string CmdClose9Axis = "r0";
        public const string CmdOpenInfrared = "i1";
        public const string CmdCloseInfrared = "i0";
    }
}
