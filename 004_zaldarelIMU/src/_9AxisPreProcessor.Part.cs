using zaldarel.Geometry;
using System;
using System.Collections.Generic;

namespace zaldarel.IMU
{
    public partial class _9AxisPreProcessor
    {
        /// <summary>
        /// Each index maps device axes to output axes (signed, 1-based); default means (1, 2, 3). The gyro's
        /// byte order is detected with GyrCorrectRate, acc and mag are read high byte first.
        /// </summary>
        public _9AxisPreProcessor(Vector<int> GyrByteIndex, Vector<int> AccByteIndex, Vector<int> MagByteIndex, Boolean AccCorrection)
        {
            this.GyrByteIndex = AxisIndex(GyrByteIndex);
            this.AccByteIndex = AxisIndex(AccByteIndex);
            this.MagByteIndex = AxisIndex(MagByteIndex);
            this.AccCorrection = AccCorrection;
            ByteToGyr = GyrByteToShorts();
            ByteToAcc = new ByteToShorts(3);
            ByteToMag = new ByteToShorts(3);
            GyrCalibrater = new MeanMaintainer<Vector<double>>();
            MagCalibrater = new MagnetometerAutoCalibrater();
            ByteReverseMS = null;
        }
        internal static Vector<int> AxisIndex(Vector<int> Index) => Index == default ? new Vector<int>(1, 2, 3) : Index;
        internal static ByteToShorts GyrByteToShorts()
        {
            var r = new ByteToShorts(3);
            for (int i = 0; i < 3; i++) r.ByteToShort[i] = new ByteToShort(GyrCorrectRate);
            return r;
        }
        /// <summary>
        /// Gap is in milliseconds. Until the gyro byte order is known the last result is returned.
        /// </summary>
        public (Vector<double>, Vector<double>, Vector<double>, double) Update(IEnumerable<Byte> gyrByte, IEnumerable<Byte> accByte, IEnumerable<Byte> magByte, double Gap)
        {
            ByteToAcc.Update(accByte);
            ByteToMag.Update(magByte);
            if (!ByteToGyr.Update(gyrByte)) return IMUInfo;
            var Gyr = Map(ByteToGyr.Vector(), GyrByteIndex);
            if (GyrCalibrate) GyrCalibrater.Add(Gyr);
            LastGyr = Gyr - GyrCalibrater.Mean;
            var Mag = Map(ByteToMag.Vector(), MagByteIndex);
            MagCalibrater.Update(Mag);
            // A gap outside half to twice the recent median (a lost packet or a clock wrap) is replaced by the median.
            if (!TimeGapFilter.Enqueue(Gap)) Gap = TimeGapFilter.SortedQueue[TimeGapFilter.SortedQueue.Count >> 1];
            return IMUInfo = (LastGyr, Map(ByteToAcc.Vector(), AccByteIndex), MagCalibrater.Map(Mag), Gap);
        }
    }
}
