/*
 * Checks the low-level IMU helpers: byte decoding and gyro bias removal in _9AxisPreProcessor,
 * automatic magnetometer calibration that maps an ellipsoid onto the unit sphere, byte-order
 * detection from variance, and the median filter's comparison against its window. Bytes packs
 * shorts in either byte order, so tests can feed both.
 */
using zaldarel.Geometry;
using zaldarel.IMU;
using Xunit;

public class ImuTests
{
    static byte[] Bytes(bool highFirst, params short[] v) => v.SelectMany(s => highFirst ? new[] { (byte)(s >> 8), (byte)s } : new[] { (byte)s, (byte)(s >> 8) }).ToArray();
    static void Equal(Vector<double> v, double x, double y, double z) => Assert.Equal((x, y, z), (v.x, v.y, v.z));

    [Fact]
    public void NineAxisPreProcessorDecodesBytes()
    {
        // Gyro bytes come low byte first, so its byte order has to be detected; its axes are remapped to (y, -x, z).
        var p = new _9AxisPreProcessor(new Vector<int>(2, -1, 3), default, default, false);
        int ms = 0;
        (Vector<double> gyr, Vector<double> acc, Vector<double> mag, double gap) Send(short gx, int step)
        {
            ms += step;
            // Accelerometer and magnetometer go high byte first. The time bytes are 0, the
            // seconds, and the low and high bytes of the milliseconds.
            return p.Update(Bytes(false, gx, -100, 80), Bytes(true, 0, 1000, -16), Bytes(true, 300, -200, 50), 0, (byte)(ms / 1000), (byte)(ms % 1000), (byte)(ms % 1000 >> 8));
        }
        p.GyrCalibrate = true;
        // 50 packets 10 ms apart carry gyro (100,-100,80) and set the bias.
        for (int i = 0; i < 50; i++) Send(100, 10);
        p.GyrCalibrate = false;
        // Raw x rises from 100 to 180, so 80 remains after the bias. The remap (y, -x, z) places
        // it as -80 on y, while the other two axes equal their bias and read 0.
        var r = Send(180, 500);
        Equal(r.gyr, 0, -80, 0);
        Equal(r.acc, 0, 1000, -16);
        Equal(r.mag, 300, -200, 50);
        Assert.Equal(10, r.gap);
    }

    [Fact]
    public void MagnetometerAutoCalibraterMapsEllipsoidToSphere()
    {
        var c = new MagnetometerAutoCalibrater(0.001, 300, 0, 2);
        var points = Enumerable.Range(0, 2000).Select(i =>
        {
            double z = 1 - (2 * i + 1) / 2000d, r = Math.Sqrt(1 - z * z), a = i * 2.4;
            // An ellipsoid with radii 3, 2 and 2.5 and centre (1,-2,0.5), built from the same
            // spiral as a sphere.
            return new Vector<double>(3 * r * Math.Cos(a) + 1, 2 * r * Math.Sin(a) - 2, 2.5 * z + 0.5);
        }).ToList();
        // After three passes over the 2000 points the calibrater must be complete and locked, and
        // it must map every point to length 1 within six decimals.
        for (int pass = 0; pass < 3; pass++) foreach (var v in points) c.Update(v);
        Assert.True(c.Complete && c.Lock);
        Assert.All(points, v => Assert.Equal(1, c.Map(v).Length, 6));
    }

    [Fact]
    public void ByteToShortByVarianceDetectsSwappedOrder()
    {
        var b = new ByteToShortByVariance();
        int k = 0;
        // Shorts 1000, 1037, 1074 and so on are sent low byte first until Update returns true.
        // Reverse must then be set, and Short must equal the last value sent.
        for (var s = Bytes(false, 1000); !b.Update(s[0], s[1]); s = Bytes(false, (short)(1000 + 37 * ++k))) ;
        Assert.True(b.Reverse);
        Assert.Equal(1000 + 37 * k, b.Short);
    }

    [Fact]
    public void MedianFilterComparesWithMedianOfWindow()
    {
        var f = new MedianFilter<double>(4);
        // With a window of 4, the first four values give false, then 9, 13, 25 and 11 give true,
        // true, false and true.
        Assert.Equal(new[] { false, false, false, false, true, true, false, true }, new double[] { 10, 30, 11, 12, 9, 13, 25, 11 }.Select(f.Enqueue));
    }
}
