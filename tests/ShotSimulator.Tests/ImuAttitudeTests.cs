/*
 * Checks IMU attitude estimation. o09Axis fuses Unity vectors, while o09AxisAfterXiaMenFromDll and
 * o0663Axis fuse raw BLE packets. Further tests cover shot handling, JSON records of the
 * pre-processor, manual calibrators and the debug plot. Packets feeds fixed byte triplets with a
 * stepping clock, and Calibrated first averages the gyro bias. Each result is judged by the angle
 * between a Unity quaternion and a converted zaldarel one. Tests that touch the static identity
 * vectors restore them afterwards.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using zaldarel.Bow;
using zaldarel.IMU;
using Quat = zaldarel.Geometry.Quaternion;

namespace ShotSimulator.Tests;

public class ImuAttitudeTests
{
    /// <summary>
    /// Narrows the double zaldarel quaternion to a Unity one so that Quaternion.Angle can compare
    /// the two.
    /// </summary>
    static Quaternion U(Quat q) => new Quaternion((float)q.x, (float)q.y, (float)q.z, (float)q.w);
    static float Off(Quaternion a, Quat b) => Quaternion.Angle(a, U(b));
    /// <summary>
    /// Vectors pass through float arithmetic, so equality allows 1e-4 in length.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-4f;

    // A BLE IMU packet stream: shorts high byte first, a gyro bias (100, -100, 80) whose byte order can be
    // told apart, and a millisecond clock stepping 10 ms.
    class Packets
    {
        int ms;
        public short[] Acc = { 0, -1, 0 }, Mag = { -1, 2, 0 }, Gyr = { 100, -100, 80 };
        /// <summary>
        /// Each short becomes its high byte, then its low byte.
        /// </summary>
        public static byte[] B(short[] v) => v.SelectMany(s => new[] { (byte)(s >> 8), (byte)s }).ToArray();
        /// <summary>
        /// Returns 0, the seconds modulo 60, then the low and high bytes of the milliseconds within
        /// the second. At 1010 ms this gives (0, 1, 10, 0); at 300 ms it gives (0, 0, 44, 1).
        /// </summary>
        public (byte, byte, byte, byte) Time() { ms += 10; return (0, (byte)(ms / 1000 % 60), (byte)(ms % 1000), (byte)(ms % 1000 >> 8)); }
        public Quat Next(o09AxisAfterXiaMenFromDll f) { var t = Time(); return f.Update(B(Gyr), B(Acc), B(Mag), t.Item1, t.Item2, t.Item3, t.Item4); }
        /// <summary>
        /// The 6-6-3 filter takes two gyro and two accelerometer triplets, and the same values go
        /// into both of each pair.
        /// </summary>
        public Quat Next(o0663Axis f) { var t = Time(); return f.Update(B(Gyr), B(Gyr), B(Acc), B(Acc), B(Mag), t.Item1, t.Item2, t.Item3, t.Item4); }
    }

    // A raw 9-axis filter after the gyro bias has been averaged over 60 packets.
    static o09AxisAfterXiaMenFromDll Calibrated(Packets p)
    {
        var f = new o09AxisAfterXiaMenFromDll();
        // Packets sent while GyrCalibrate is on feed the bias average. Gyr equals the bias, so
        // after calibration the device reads as not turning.
        f.Attitude.GyrCalibrate = true;
        for (int i = 0; i < 60; i++) p.Next(f);
        f.Attitude.GyrCalibrate = false;
        return f;
    }

    [Fact]
    public void NineAxisFusionFollowsTurningDevice()
    {
        var axis = new o09Axis();
        // truth starts tilted by 20 and 40 degrees, and q holds the latest fused estimate.
        Quaternion truth = Quaternion.Euler(20, 40, 0), q = default;
        void Step(Vector3 gyr)
        {
            truth *= Quaternion.Euler(gyr);
            // Gravity and field are simulated by rotating the stored identity vectors by truth,
            // and the gyro input is the same rotation just applied to truth.
            q = axis.update(truth * o09AxisCS.AccIdentity, gyr, truth * o09AxisCS.MagIdentity, 1);
        }
        // 300 still steps let the estimate settle on the initial tilt. Then 60 steps turning by
        // (0, 1, 0.5) degrees each check that it follows motion.
        for (int i = 0; i < 300; i++) Step(Vector3.zero);
        Assert.True(Quaternion.Angle(q, truth) < 1);
        for (int i = 0; i < 60; i++) Step(new Vector3(0, 1, 0.5f));
        Assert.True(Quaternion.Angle(q, truth) < 1);
        // The bridge hands on the fused variance, not the accelerometer's.
        Assert.Equal((float)axis.axisCSBridge.o09AxisCS.getLastState().Variance, axis.getLastState().Variance);
        Assert.NotEqual(1, axis.getLastState().Variance);
    }

    [Fact]
    public void IdentityCalibrationIsSavedAndLoaded()
    {
        using var engine = new Engine();
        // AccIdentity and MagIdentity are static and shared, so the originals are kept and
        // restored in finally.
        var (acc0, mag0) = (o09AxisCS.AccIdentity, o09AxisCS.MagIdentity);
        try
        {
            var axis = new o09Axis { AccMesh = new GameObject(), GryMesh = new GameObject(), MagMesh = new GameObject() };
            // SetIdentityAndSave reports into the first TextTester label, which the test reads
            // back.
            axis.TextTester.Add(new GameObject().AddComponent<Text>());
            Vector3 acc = new Vector3(0.3f, -0.9f, 0.1f), mag = new Vector3(-0.4f, 0.8f, 0.3f), d = new Vector3(0.01f, 0, 0);
            // The 60 samples alternate acc + d and acc - d, so their mean is exactly acc, and the
            // saved identity must match it within 1e-4.
            for (int i = 0; i < 60; i++) axis.update(acc + (i % 2 == 0 ? d : -d), Vector3.zero, mag, 1);
            axis.SetIdentityAndSave();
            Assert.True(Near(acc, o09AxisCS.AccIdentity) && Near(mag, o09AxisCS.MagIdentity));
            Assert.StartsWith("AccIdentity:", axis.TextTester[0].text);
            // The pose held while calibrating is now the reference attitude.
            Assert.True(Quaternion.Angle(axis.update(acc, Vector3.zero, mag, 1), Quaternion.identity) < 0.5f);

            // The statics are reset first, so LoadIdentity can only bring acc and mag back by
            // reading what was saved.
            o09AxisCS.AccIdentity = acc0;
            o09AxisCS.MagIdentity = mag0;
            new o09Axis().LoadIdentity();
            Assert.True(Near(acc, o09AxisCS.AccIdentity) && Near(mag, o09AxisCS.MagIdentity));
        }
        finally
        {
            (o09AxisCS.AccIdentity, o09AxisCS.MagIdentity) = (acc0, mag0);
        }
    }

    [Fact]
    public void RawPacketFusionReachesTiltOfPackets()
    {
        // A bow pitched 90 degrees: gravity along -z, the magnetic field turned with it.
        var truth = Quaternion.Euler(90, 0, 0);
        // Every packet repeats the same pitched readings. Calibrated averages the gyro bias over
        // its 60 packets, so the 21 checked packets read as not turning.
        var p = new Packets { Acc = new short[] { 0, 0, -1 }, Mag = new short[] { -1, 0, 2 } };
        var f = Calibrated(p);
        for (int i = 0; i < 20; i++) p.Next(f);
        Assert.True(Off(truth, p.Next(f)) < 1);
    }

    [Fact]
    public void SixSixThreeFusionReachesTiltOfPackets()
    {
        var p = new Packets { Acc = new short[] { 0, 0, -1 }, Mag = new short[] { -1, 0, 2 } };
        var f = new o0663Axis();
        f.Attitude.GyrCalibrate = true;
        for (int i = 0; i < 60; i++) p.Next(f);
        f.Attitude.GyrCalibrate = false;
        Quat q = default;
        // This filter is given 500 packets before its estimate is checked.
        for (int i = 0; i < 500; i++) q = p.Next(f);
        Assert.True(Off(Quaternion.Euler(90, 0, 0), q) < 1);
    }

    [Fact]
    public void ShotOverridesAccelerometerForShakeFrames()
    {
        var p = new Packets();
        var f = Calibrated(p);
        f.OnShot(10, 3, 1000000);
        // The recoil jolts the accelerometer; for 3 frames it is not trusted, then it is again.
        p.Acc = new short[] { 0, 0, -1 };
        // The default accelerometer reading (0,-1,0) was the identity pose. While the changed
        // reading is ignored, the estimate stays within 0.1 degrees of identity.
        for (int i = 0; i < 3; i++) Assert.True(Off(Quaternion.identity, p.Next(f)) < 0.1f);
        // On the fourth packet the accelerometer is used again, and the attitude's down direction
        // must reach (0,0,-1) within 1 degree.
        Assert.True(Vector3.Angle(U(p.Next(f)) * Vector3.down, new Vector3(0, 0, -1)) < 1);
    }

    [Fact]
    public void AttitudeJsonRecordRestoresPreProcessor()
    {
        var p = new Packets();
        var f = Calibrated(p);
        var json = new AttitudeJson();
        // Stringify then Parse builds a new _9AxisPreProcessor from the calibrated one's record.
        var restored = json.Parse<_9AxisPreProcessor>(json.Stringify(f.Attitude));
        // The byte orders and the gyro bias come back: the next packets decode at once, bias removed.
        var f2 = new o09AxisAfterXiaMenFromDll { Attitude = restored };
        p.Next(f2);
        p.Next(f2);
        var r = f2.getLastState();
        // The restored bias equals the raw gyro (100,-100,80), so every axis reads 0. Acc.y is the
        // decoded -1 and TimeGap is the 10 ms clock step, all read from the second packet's state.
        Assert.Equal((0d, 0d, 0d, -1d, 10d), (r.Gyr.x, r.Gyr.y, r.Gyr.z, r.Acc.y, r.TimeGap));
    }

    [Fact]
    public void ManualCalibratorsCorrectSamplesAndSurviveJson()
    {
        // Round-trips an object through Newtonsoft JSON, so each calibrator is checked after
        // reloading its fields.
        T Json<T>(T o) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o));
        Vector3 c = new Vector3(1, -2, 0.5f), r = new Vector3(3, 2, 1.5f);
        // 300 points on a unit sphere, with z evenly spaced and the angle advancing by 2.4
        // radians. They are scaled by r per axis and moved to c, giving an ellipsoid with centre c
        // and radii r.
        var ellipsoid = Enumerable.Range(0, 300).Select(i =>
        {
            float z = 1 - (2 * i + 1) / 300f, s = Mathf.Sqrt(1 - z * z), a = i * 2.4f;
            return c + Vector3.Scale(new Vector3(s * Mathf.Cos(a), s * Mathf.Sin(a), z), r);
        }).ToList();

        var simple = new o0MagneticCalibraterSimple { Calibration = true };
        // The three samples reach both extremes on every axis: c + (r.x,0,0) is the top of x, c -
        // r is the bottom of all three, and c + (0,r.y,r.z) is the top of y and z.
        foreach (var v in new[] { c + new Vector3(r.x, 0, 0), c - r, c + new Vector3(0, r.y, r.z) }) simple.Update(v);
        simple.Calibration = false;
        Assert.True(Near(new Vector3(1, 0, 0), Json(simple).Update(c + new Vector3(r.x, 0, 0))));

        var fit = new o0MagneticCalibraterEllipsoidFitting { Calibration = true };
        ellipsoid.ForEach(v => fit.Update(v));
        fit.Calibration = false;
        var loaded = Json(fit);
        // Every ellipsoid sample must map to length 1 within three decimals, using the reloaded
        // copy.
        Assert.All(ellipsoid, v => Assert.Equal(1, loaded.Update(v).magnitude, 3));

        var gyr = new o0GyrCalibrater { Calibration = true };
        // The two samples average to (2,2,2), the bias.
        foreach (var v in new[] { new Vector3(1, 2, 3), new Vector3(3, 2, 1) }) gyr.Update(v);
        gyr.Calibration = false;
        gyr = Json(gyr);
        // Removing the bias leaves 0.0001 on z, which must come out as exactly zero, while (2,2,3)
        // leaves (0,0,1).
        Assert.Equal(Vector3.zero, gyr.Update(new Vector3(2, 2, 2.0001f)));
        Assert.True(Near(new Vector3(0, 0, 1), gyr.Update(new Vector3(2, 2, 3))));
    }

    [Fact]
    public void DebugPlotDrawsColumnsAndScrolls()
    {
        using var engine = new Engine();
        // The 8x4 rect gives the plot texture 8 columns and 4 rows, and Px reads them as x + y *
        // 8.
        var go = new GameObject("plot", typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(8, 4);
        var image = go.AddComponent<RawImage>();
        var plot = go.AddComponent<o0UIRawImageTester>();
        // The value 0.5 is drawn in column 0: row 1 turns red and row 2 does not.
        plot.DrawLine(0.5f, Color.red);
        Color Px(int x, int y) => ((Texture2D)image.texture).GetPixels()[x + y * 8];
        Assert.Equal(Color.red, Px(0, 1));
        Assert.NotEqual(Color.red, Px(0, 2));
        // After UpdateOffset, the uvRect x offset must be 0.25 and pixel (1,3) must have alpha
        // 0.5.
        plot.UpdateOffset();
        Assert.Equal(0.25f, image.uvRect.x);
        Assert.Equal(0.5f, Px(1, 3).a, 2);
    }
}
