/*
 * Turns raw byte frames from one gyroscope, accelerometer and magnetometer into IMU readings. This
 * part converts each frame's minute, second and millisecond bytes into a time gap and hands it,
 * with the sensor bytes, to the other Update overload. The millisecond byte order is either fixed
 * or detected, and setting it resets the gap filter, the DistanceToAxis state and the last result.
 * The class also keeps byte decoders, a gyro mean calibrator, axis remapping and the magnetometer
 * calibrater.
 */
using zaldarel.Geometry;
using System;
using System.Collections.Generic;

namespace zaldarel.IMU
{
    public partial class _9AxisPreProcessor
    {
        public _9AxisPreProcessor()
        {
        }
        [Serialize] protected Boolean AccCorrection;
  
        protected double LastMS;
        protected ByteToShort ByteToShortMS;
        private Boolean _GyrCalibrate;
        [Serialize] protected Vector<int> GyrByteIndex, AccByteIndex, MagByteIndex;

        public Vector<double> LastGyr;

        protected (Vector<double>, Vector<double>, Vector<double>, double) IMUInfo;
        private DistanceToAxis distanceToAxis;

        protected MedianFilter<double> TimeGapFilter;
        [Serialize] protected ByteToShorts ByteToGyr, ByteToAcc, ByteToMag;

        [Serialize] public MeanMaintainer<Vector<double>> GyrCalibrater;
        
        [Serialize] public MagnetometerAutoCalibrater MagCalibrater;

        [Serialize] 
        protected Boolean? ByteReverseMS
        {
            // Reads null until the millisecond byte order is settled, so serializing during
            // detection restarts it on restore.
            get => ByteToShortMS.MinCount == 0 ? ByteToShortMS.Reverse : (Boolean?)null;
            set
            {
                // When the order is unknown, a reading in 0..999 scores 1 and anything else 0,
                // judged over 10 samples.
                ByteToShortMS = value == null ? new ByteToShort(Short =>  Short >= 0 && Short <= 999 ? 1 : 0) : new ByteToShort(null, 0, Reverse: value.Value);
                TimeGapFilter = new MedianFilter<double>(10, 2);
                distanceToAxis = new DistanceToAxis();
                IMUInfo = default;
            }
        }

        public (Vector<double>, Vector<double>, Vector<double>, double) Update(IEnumerable<Byte> gyrByte, IEnumerable<Byte> accByte, IEnumerable<Byte> magByte, Byte min, Byte sec, Byte ms1, Byte ms2)
        {
            // The order (ms2, ms1) makes ms2 the high byte unless detection reverses it; before
            // the order is known, the last result is returned unchanged.
            if (!ByteToShortMS.Update(ms2, ms1)) return IMUInfo;
            
            // For example, min 2, sec 30 and ms 500 give 150500; wrapping minutes make Gap
            // negative.
            var MS = (min * 60 + sec) * 1000 + ByteToShortMS.Short;
            // LastMS of 0 means there is no earlier time, so the first decoded frame only stores
            // it.
            if (LastMS == 0)
            {
                LastMS = MS;
                return IMUInfo;
            }
            var Gap = MS - LastMS;
            LastMS = MS;
            return Update(gyrByte, accByte, magByte, Gap);
        }
        public Boolean GyrCalibrate
        {
            get => _GyrCalibrate;
            set
            {
                _GyrCalibrate = value;
                // Enabling starts a fresh mean accumulator, and disabling keeps the current one.
                if (value)
                {
                    GyrCalibrater = new MeanMaintainer<Vector<double>>();
                }
            }
        }
        /// <summary>
        /// Index k picks component k-1, -k picks it negated, and 0 gives 0; for example (3, 1, -2)
        /// maps (a, b, c) to (c, a, -b).
        /// </summary>
        double Map(Vector<double> Vector, int Index) => Index == 0 ? 0 : Index > 0 ? Vector[Index - 1] : -Vector[-Index - 1];
        Vector<double> Map(Vector<double> Vector, Vector<int> Index) => new Vector<double>(Map(Vector, Index.x), Map(Vector, Index.y), Map(Vector, Index.z));
  
        /// <summary>
        /// Gyro readings with magnitude under 16384 score 1 and all larger ones 0.5 when scoring
        /// byte orders.
        /// </summary>
        protected static Func<short, double> GyrCorrectRate = (Short) =>
        {
            if (Math.Abs(Short) < 16384) return 1;
            else if (Math.Abs(Short) < 24576) return 0.5;
            else return 0.5;
        };
        
      
      
    }
}
