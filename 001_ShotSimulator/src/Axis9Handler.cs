using System;
using zaldarel;
using zaldarel.Bow;
using zaldarel.Geometry;
using zaldarel.IMU;

/// <summary>
/// The 9-axis module's handler (o09AxisAfterXiaMenFromDll). A 27-byte frame holds the gyroscope,
/// accelerometer and magnetometer (3 axes × 2 bytes each) from byte 0, then the minute, the second
/// and the two millisecond bytes. A 39-byte 6+6+3 frame (see Axis663Handler) is read through its
/// first gyroscope and first accelerometer.
/// </summary>
public class Axis9Handler : AxisBaseHandler
{
    protected o09AxisAfterXiaMenFromDll filter;

    public Axis9Handler(AimHandler aimHandler) : base(aimHandler)
    {
    }

    public Axis9Handler(Action<zaldarel.Geometry.Quaternion> onRotation, Action onGyrSample, Action<string> saveRecord)
        : base(onRotation, onGyrSample, saveRecord)
    {
    }

    public override void Init()
    {
        _9AxisPreProcessor old = filter?.Attitude;
        filter = new o09AxisAfterXiaMenFromDll();
        if (old == null) return;
        filter.Attitude.GyrCalibrater = old.GyrCalibrater;
        filter.Attitude.MagCalibrater = old.MagCalibrater;
    }

    protected override zaldarel.Geometry.Quaternion Fuse(byte[] bytes)
    {
        int acc = bytes.Length == 39 ? 12 : 6;
        int mag = acc * 2;
        (byte min, byte sec, byte ms1, byte ms2) t = Time(bytes, mag + 6);
        return filter.Update(new ArraySegment<byte>(bytes, 0, 6), new ArraySegment<byte>(bytes, acc, 6), new ArraySegment<byte>(bytes, mag, 6), t.min, t.sec, t.ms1, t.ms2);
    }

    /// <summary>
    /// The frame's time stamp: minute, second and the two millisecond bytes from offset.
    /// </summary>
    protected virtual (byte, byte, byte, byte) Time(byte[] bytes, int offset)
    {
        return (bytes[offset], bytes[offset + 1], bytes[offset + 2], bytes[offset + 3]);
    }

    protected override bool GyrCalibrate
    {
        get { return filter.Attitude.GyrCalibrate; }
        set { filter.Attitude.GyrCalibrate = value; }
    }

    protected override MagnetometerAutoCalibrater MagCalibrater
    {
        get { return filter.Attitude.MagCalibrater; }
        set { filter.Attitude.MagCalibrater = value; }
    }

    protected override string Record
    {
        get { return Json.Stringify(filter.Attitude); }
        set { filter.Attitude = Json.Parse<_9AxisPreProcessor>(value); }
    }

    public override void NotifyAxisOnShot()
    {
        filter.OnShot(ShotTrackBack, ShotShakeFrame, ShotAccVariance);
    }

    public override void InitGyr(string record)
    {
        if (!string.IsNullOrEmpty(record)) filter.Attitude.GyrCalibrater = Json.Parse<MeanMaintainer<Vector<double>>>(record);
    }

    public override void ResetGyr()
    {
        filter.Attitude.GyrCalibrater = new MeanMaintainer<Vector<double>>();
    }

    public override bool IsGyrCompleted()
    {
        return !GyrCalibrate && filter.Attitude.GyrCalibrater.Count > 0;
    }
}
