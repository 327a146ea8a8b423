/*
 * Turns raw byte frames from two gyroscopes, two accelerometers and a magnetometer into IMU
 * readings. This part decodes each frame's minute, second and millisecond bytes into a time gap,
 * then passes the sensor bytes and that gap to the other Update overload. The millisecond byte
 * order is either fixed or detected, and changing it resets the gap filter, the DistanceToAxis
 * state and the last result. The class also holds byte decoders, gyro mean calibrators, axis
 * remapping and the magnetometer calibrater.
 */
using zaldarel.Geometry;
using System;
using System.Collections.Generic;

namespace zaldarel.IMU
{
    public partial class _663AxisPreProcessor
    {
        public _663AxisPreProcessor()
        {
        }
        [Serialize] protected Boolean AccCorrection;
  
        protected double LastMS;
        protected ByteToShort ByteToShortMS;
        private Boolean _GyrCalibrate;
        [Serialize] protected Vector<int> Gyr1ByteIndex, Gyr2ByteIndex, Acc1ByteIndex, Acc2ByteIndex, MagByteIndex;

        public Vector<double> LastGyr;

        protected (Vector<double>, Vector<double>, Vector<double>, double) IMUInfo;
        private DistanceToAxis distanceToAxis;

        protected MedianFilter<double> TimeGapFilter;
        [Serialize] protected ByteToShorts ByteToGyr1, ByteToGyr2, ByteToAcc1, ByteToAcc2, ByteToMag;

        [Serialize] protected MeanMaintainer<Vector<double>> GyrCalibrater1, GyrCalibrater2;
        
        [Serialize] public MagnetometerAutoCalibrater MagCalibrater;

        [Serialize] protected Boolean? ByteReverseMS
        {
            // Reads null while the millisecond byte order is still being detected, so restoring a
            // null restarts detection.
            get => ByteToShortMS.MinCount == 0 ? ByteToShortMS.Reverse : (Boolean?)null;
            set
            {
                // Detection scores a reading 1 when it lies in 0..999, a valid millisecond count,
                // and 0 otherwise, over ByteToShort's default of 10 samples.
                ByteToShortMS = value == null ? new ByteToShort(Short =>  Short >= 0 && Short <= 999 ? 1 : 0) : new ByteToShort(null, 0, Reverse: value.Value);
                TimeGapFilter = new MedianFilter<double>(10, 2);
                distanceToAxis = new DistanceToAxis();
                IMUInfo = default;
            }
        }

        public (Vector<double>, Vector<double>, Vector<double>, double) Update(IEnumerable<Byte> gyr1Byte, IEnumerable<Byte> gyr2Byte, IEnumerable<Byte> acc1Byte, IEnumerable<Byte> acc2Byte, IEnumerable<Byte> magByte, Byte min, Byte sec, Byte ms1, Byte ms2)
        {
            // ms2 is passed first, so it is the high byte unless detection chose the swapped
            // order; until the order is known, the previous IMUInfo is returned.
            if (!ByteToShortMS.Update(ms2, ms1)) return IMUInfo;
            
            // For example, min 1, sec 2 and ms 345 give 62345; a minute counter that wraps back
            // makes Gap negative.
            var MS = (min * 60 + sec) * 1000 + ByteToShortMS.Short;
            // 0 marks that no earlier timestamp exists, so the first frame only records its time;
            // a real time of 0:00.000 is treated the same way.
            if (LastMS == 0)
            {
                LastMS = MS;
                return IMUInfo;
            }
            var Gap = MS - LastMS;
            LastMS = MS;
            return Update(gyr1Byte, gyr2Byte, acc1Byte, acc2Byte, magByte, Gap);
        }
        public Boolean GyrCalibrate
        {
            get => _GyrCalibrate;
            set
            {
                _GyrCalibrate = value;
                // Setting true starts fresh mean accumulators for both gyros, while false keeps
                // the existing ones.
                if (value)
                {
                    GyrCalibrater1 = new MeanMaintainer<Vector<double>>();
                    GyrCalibrater2 = new MeanMaintainer<Vector<double>>();
                }
            }
        }
        /// <summary>
        /// Signed 1-based axis selection: Index (2, -1, 3) turns (a, b, c) into (b, -a, c), and 0
        /// yields 0.
        /// </summary>
        double Map(Vector<double> Vector, int Index) => Index == 0 ? 0 : Index > 0 ? Vector[Index - 1] : -Vector[-Index - 1];
        Vector<double> Map(Vector<double> Vector, Vector<int> Index) => new Vector<double>(Map(Vector, Index.x), Map(Vector, Index.y), Map(Vector, Index.z));
        

        /// <summary>
        /// Scores decoded gyro values for byte-order detection: magnitudes below 16384 score 1 and
        /// larger ones score 0.5, so 20000 gives 0.5.
        /// </summary>
        protected static Func<short, double> GyrCorrectRate = (Short) =>
        {
            if (Math.Abs(Short) < 16384) return 1;
            else if (Math.Abs(Short) < 24576) return 0.5;
            else return 0.5;
        };
        
      
      
    }
}
