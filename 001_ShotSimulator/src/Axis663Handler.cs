using System;
using Newtonsoft.Json.Linq;
using zaldarel.Bow;
using zaldarel.IMU;

/// <summary>
/// The 6+6+3-axis module's handler (o0663Axis): a 39-byte frame holds two gyroscopes, two
/// accelerometers and the magnetometer (3 axes × 2 bytes each) from byte 0, then the minute, the
/// second and the two millisecond bytes.
/// </summary>
public class Axis663Handler : AxisBaseHandler
{
    o0663Axis filter;
    bool gyrCalibrated;

    static Axis663Handler()
    {
        // The record holds the same pre-processor members as the 9-axis one, per sensor.
        Json.InitJsonClass<_663AxisPreProcessor>(() => new _663AxisPreProcessor(default, default, default, default, default),
            "Gyr1ByteIndex", "Gyr2ByteIndex", "Acc1ByteIndex", "Acc2ByteIndex", "MagByteIndex",
            "ByteToGyr1", "ByteToGyr2", "ByteToAcc1", "ByteToAcc2", "ByteToMag",
            "GyrCalibrater1", "GyrCalibrater2", nameof(_663AxisPreProcessor.MagCalibrater), "ByteReverseMS");
    }

    public Axis663Handler(AimHandler aimHandler) : base(aimHandler)
    {
    }

    public override void Init()
    {
        string record = filter == null ? null : Record;
        filter = new o0663Axis();
        if (record != null) Record = record;
    }

    protected override zaldarel.Geometry.Quaternion Fuse(byte[] bytes)
    {
        return filter.Update(new ArraySegment<byte>(bytes, 0, 6), new ArraySegment<byte>(bytes, 6, 6), new ArraySegment<byte>(bytes, 12, 6),
            new ArraySegment<byte>(bytes, 18, 6), new ArraySegment<byte>(bytes, 24, 6), bytes[30], bytes[31], bytes[32], bytes[33]);
    }

    /// <summary>
    /// Ending a calibration leaves both gyroscope means set.
    /// </summary>
    protected override bool GyrCalibrate
    {
        get { return filter.Attitude.GyrCalibrate; }
        set
        {
            gyrCalibrated |= filter.Attitude.GyrCalibrate && !value;
            filter.Attitude.GyrCalibrate = value;
        }
    }

    protected override MagnetometerAutoCalibrater MagCalibrater
    {
        get { return filter.Attitude.MagCalibrater; }
        set { filter.Attitude.MagCalibrater = value; }
    }

    protected override string Record
    {
        get { return Json.Stringify(filter.Attitude); }
        set
        {
            filter.Attitude = Json.Parse<_663AxisPreProcessor>(value);
            gyrCalibrated = true;
        }
    }

    public override void NotifyAxisOnShot()
    {
        filter.OnShot(ShotTrackBack, ShotShakeFrame, ShotAccVariance);
    }

    /// <summary>
    /// The one gyroscope mean of the record is taken for both gyroscopes.
    /// </summary>
    public override void InitGyr(string record)
    {
        if (string.IsNullOrEmpty(record)) return;
        JObject attitude = JObject.Parse(Record);
        attitude["GyrCalibrater1"] = attitude["GyrCalibrater2"] = JToken.Parse(record);
        Record = attitude.ToString();
    }

    /// <summary>
    /// Turning calibration on restarts both means; the flag is put back as it was.
    /// </summary>
    public override void ResetGyr()
    {
        bool calibrating = filter.Attitude.GyrCalibrate;
        filter.Attitude.GyrCalibrate = true;
        filter.Attitude.GyrCalibrate = calibrating;
        gyrCalibrated = false;
    }

    public override bool IsGyrCompleted()
    {
        return !GyrCalibrate && gyrCalibrated;
    }
}
