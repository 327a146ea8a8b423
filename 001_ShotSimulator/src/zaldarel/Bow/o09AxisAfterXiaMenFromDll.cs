/*
 * Keeps a history of 9-axis sensor states together with the variances that weight the gyroscope
 * against accelerometer and magnetometer readings. OnShot replays the newest states pairwise
 * through Process9Axis. CalVariance combines the per-sensor variances into one state variance,
 * replacing non-finite values with InitVariance, and QuaCheck swaps a broken quaternion for a
 * backup. Init and getLastState both read the newest entry of States, so they need at least one
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry;
using zaldarel.IMU;

namespace zaldarel.Bow
{
    public partial class o09AxisAfterXiaMenFromDll
    {
        /// <summary>
        /// One sample with its raw and smoothed readings, its attitude and its variances. Acc and
        /// mag start at the class's reference vectors, and attitudes start at identity.
        /// </summary>
        public class State
        {
            public double TimeGap;
            public Vector<double> Gyr;

            public Vector<double> Acc = AccIdentity;
            public Vector<double> AccSmooth = AccIdentity;
            public Vector<double> Mag = MagIdentity;
            public Vector<double> MagSmooth = MagIdentity;
            public Quaternion Qua = Quaternion.Identity;

            public Quaternion QuaSmooth = Quaternion.Identity;
            public double Variance = 1;
            public double GapMS;
            public double GyrVariance = 1;
            public double AccVariance = 1;
            public double MagVariance = 1;
            public Quaternion QuaAccMag = Quaternion.Identity;
            public int QuaAccMagCount;
            public double AccMagVariance = 1;
            public double TotalVariance = 1;
        }

        private int ShakeFrame;
        private int AccVarianceInput;
        public _9AxisPreProcessor Attitude;
        public HardwareVariance GyrHardwareVariance;
        public HardwareVariance AccHardwareVariance;
        public HardwareVariance MagHardwareVariance;


        public List<State> States = new List<State>();
        public int StatesMaxCount = 1000;


        public double diff = 0.0001;

        public o09AxisAfterXiaMenFromDll(
            Vector<int> GyrByteIndex = default,
            Vector<int> AccByteIndex = default,
            Vector<int> MagByteIndex = default)
        {
            Attitude = new _9AxisPreProcessor(GyrByteIndex, AccByteIndex, MagByteIndex, false);
            GyrHardwareVariance = new HardwareVariance(1000);
            AccHardwareVariance = new HardwareVariance(1000);
            MagHardwareVariance = new HardwareVariance(1000);
        }

        public void OnShot(int TrackBack, int ShakeFrame, int AccVarianceInput)
        {
            this.AccVarianceInput = AccVarianceInput;
            // Clamps the replay to the stored history. For 10 states and TrackBack 4, min is 6 and
            // Process9Axis runs on the pairs (6,7), (7,8) and (8,9); TrackBack 0 or 1 runs
            // nothing.
            TrackBack = Math.Min(TrackBack, States.Count);
            int min = States.Count - TrackBack;
            State processState = null;
            foreach (var i in global::zaldarel.Extension.Range(TrackBack))
            {
                var state = States[min + i];
                if (processState != null)
                {
                    Process9Axis(processState, state);
                }

                processState = state;
            }

            // ShakeFrame is set only after the replay while AccVarianceInput was set before it, so
            // replayed steps see the new AccVarianceInput with the old ShakeFrame.
            this.ShakeFrame = ShakeFrame;
        }


        public static Vector<double> AccIdentity = new Vector<double>(0, -1, 0);
        /// <summary>
        /// Normalising (-1, 2, 0) gives about (-0.447, 0.894, 0).
        /// </summary>
        public static Vector<double> MagIdentity = new Vector<double>(-1, 2, 0).Normalized;
        public double CalMagVariance(State Last, State state)
        {
            // A constant 100, so the max taken in CalVariance keeps the combined acc/mag variance
            // at 100 or more.
            return 100;
        }

        public static double vari = 0.001;

        public (double gyr, double acc, double mag) CalVariance(State Last, State state)
        {
            double GyrVariance = CalGyrVariance(Last, state);

            double AccVariance = CalAccVariance(Last, state);
            double MagVariance = CalMagVariance(Last, state);
            if (double.IsInfinity(GyrVariance) || double.IsNaN(GyrVariance))
            {
                GyrVariance = InitVariance;
            }

            if (double.IsInfinity(AccVariance) || double.IsNaN(AccVariance))
            {
                AccVariance = InitVariance;
            }

            if (double.IsInfinity(MagVariance) || double.IsNaN(MagVariance))
            {
                MagVariance = InitVariance;
            }

            // The larger of the acc and mag variances is combined with the gyro variance as
            // g*a/(g+a). For example, g = 1 and a = 100 give about 0.99; for positive inputs the
            // result is below both.
            var AccMagVariance = Math.Max(AccVariance, MagVariance);
            state.Variance = GyrVariance * AccMagVariance / (GyrVariance + AccMagVariance);
            if (double.IsInfinity(state.Variance) || double.IsNaN(state.Variance))
            {
                state.Variance = InitVariance;
            }

            // Only state.Variance is written; the returned tuple carries the per-sensor values
            // after replacement.
            return (GyrVariance, AccVariance, MagVariance);
        }


        public void QuaCheck(ref Quaternion quaternion,Quaternion backUp)
        {
            if (
                double.IsInfinity(quaternion.x) ||
                double.IsInfinity(quaternion.y) ||
                double.IsInfinity(quaternion.z) ||
                double.IsInfinity(quaternion.w) ||
                double.IsNaN(quaternion.x) ||
                double.IsNaN(quaternion.y) ||
                double.IsNaN(quaternion.z) ||
                double.IsNaN(quaternion.w)
            )
            {
                quaternion = backUp;
            }
        }

        public double InitVariance
        {
            get
            {
                // The loop keeps the smallest finite Variance in States, whatever the local name
                // says. The value stays double.MaxValue when States is empty or holds no finite
                // value.
                double max = double.MaxValue;
                foreach (var state in States)
                {
                    if (!double.IsInfinity(state.Variance) && !double.IsNaN(state.Variance))
                    {
                        if (max > state.Variance)
                        {
                            max = state.Variance;
                        }
                    }
                }

                return max;
            }
        }

        public void Init()
        {
            // States.Last() throws on an empty list. Variance itself is left unchanged; only the
            // per-sensor and combined fields become 1000.
            States.Last().AccVariance = 1000;
            States.Last().GyrVariance = 1000;
            States.Last().MagVariance = 1000;
            States.Last().AccMagVariance = 1000;
            States.Last().TotalVariance = 1000;
        }

        public State getLastState()
        {
            return States.Last();
        }
    }
}
