/*
 * Turns raw bytes from two gyroscopes, two accelerometers and one magnetometer into one IMU
 * sample. The constructor maps each sensor's axis order and creates the byte decoders and
 * calibrators. Update decodes every sensor, subtracts each gyro's running bias mean and averages
 * each pair. It then calibrates the magnetometer and smooths the time gap.
 */
using zaldarel.Geometry;
using System;
using System.Collections.Generic;

namespace zaldarel.IMU
{
    public partial class _663AxisPreProcessor
    {
        /// <summary>
        /// As _9AxisPreProcessor, with two gyros and two accelerometers whose readings are averaged.
        /// </summary>
        public _663AxisPreProcessor(Vector<int> Gyr1ByteIndex, Vector<int> Gyr2ByteIndex, Vector<int> Acc1ByteIndex, Vector<int> Acc2ByteIndex, Vector<int> MagByteIndex)
        {
            this.Gyr1ByteIndex = _9AxisPreProcessor.AxisIndex(Gyr1ByteIndex);
            this.Gyr2ByteIndex = _9AxisPreProcessor.AxisIndex(Gyr2ByteIndex);
            this.Acc1ByteIndex = _9AxisPreProcessor.AxisIndex(Acc1ByteIndex);
            this.Acc2ByteIndex = _9AxisPreProcessor.AxisIndex(Acc2ByteIndex);
            this.MagByteIndex = _9AxisPreProcessor.AxisIndex(MagByteIndex);
            ByteToGyr1 = _9AxisPreProcessor.GyrByteToShorts();
            ByteToGyr2 = _9AxisPreProcessor.GyrByteToShorts();
            ByteToAcc1 = new ByteToShorts(3);
            ByteToAcc2 = new ByteToShorts(3);
            ByteToMag = new ByteToShorts(3);
            GyrCalibrater1 = new MeanMaintainer<Vector<double>>();
            GyrCalibrater2 = new MeanMaintainer<Vector<double>>();
            MagCalibrater = new MagnetometerAutoCalibrater();
            ByteReverseMS = null;
        }
        public (Vector<double>, Vector<double>, Vector<double>, double) Update(IEnumerable<Byte> gyr1Byte, IEnumerable<Byte> gyr2Byte, IEnumerable<Byte> acc1Byte, IEnumerable<Byte> acc2Byte, IEnumerable<Byte> magByte, double Gap)
        {
            ByteToAcc1.Update(acc1Byte);
            ByteToAcc2.Update(acc2Byte);
            ByteToMag.Update(magByte);
            var Ready1 = ByteToGyr1.Update(gyr1Byte);
            // Both gyro decoders always consume their bytes before the test. Until both report
            // ready, the previous IMUInfo is returned unchanged, while the accelerometer and
            // magnetometer decoders still update on every call.
            if (!ByteToGyr2.Update(gyr2Byte) || !Ready1) return IMUInfo;
            var Gyr1 = Map(ByteToGyr1.Vector(), Gyr1ByteIndex);
            var Gyr2 = Map(ByteToGyr2.Vector(), Gyr2ByteIndex);
            // While GyrCalibrate is set, each reading also joins its gyro's mean, so the
            // subtracted bias shifts with every sample.
            if (GyrCalibrate)
            {
                GyrCalibrater1.Add(Gyr1);
                GyrCalibrater2.Add(Gyr2);
            }
            LastGyr = (Gyr1 - GyrCalibrater1.Mean + Gyr2 - GyrCalibrater2.Mean) * 0.5;
            var Acc = (Map(ByteToAcc1.Vector(), Acc1ByteIndex) + Map(ByteToAcc2.Vector(), Acc2ByteIndex)) * 0.5;
            var Mag = Map(ByteToMag.Vector(), MagByteIndex);
            MagCalibrater.Update(Mag);
            // When Enqueue returns false, the given gap is replaced by the middle element of the
            // sorted queue, its median. For example, with 5 gaps queued, index 5 >> 1 = 2 is
            // taken.
            if (!TimeGapFilter.Enqueue(Gap)) Gap = TimeGapFilter.SortedQueue[TimeGapFilter.SortedQueue.Count >> 1];
            return IMUInfo = (LastGyr, Acc, MagCalibrater.Map(Mag), Gap);
        }
    }
}
