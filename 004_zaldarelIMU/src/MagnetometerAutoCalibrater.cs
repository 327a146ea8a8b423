/*
 * Calibrates a magnetometer online. Update keeps the newest sample for each Key, and once enough
 * new keys have accumulated, it fits an ellipsoid to the stored samples and judges the fit by the
 * variance of the mapped sample lengths. A fit below CompleteVarianceThreshold counts FitCountLeft
 * down. When that count reaches zero, or when a complete fit is followed by a worse one, the
 * calibrater locks on a fit, and Update then returns true without further work. Map applies the
 * current fit if there is one.
 */
using zaldarel.Geometry;
using zaldarel.Num;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel.IMU
{
    public partial class MagnetometerAutoCalibrater
    {
        public Boolean Complete => EllipsoidFitting != null && Variance < CompleteVarianceThreshold;
        public int MaxCount;
        public Dictionary<Vector<int>, Vector<double>> VectorByBlock;
        public double CountPerLength;
        public int NewBlock;
        public double NewBlockAccumulation;
        public long LastTimestamp;
        public int FitThreshold;
        public EllipsoidFitting EllipsoidFitting;
        public double Variance;
        public double CompleteVarianceThreshold;
        public int FitCountLeft;
        public Boolean Lock;
        /// <summary>
        /// Restarts sample collection; because Init also increments FitCountLeft, a new instance
        /// with the default of 5 starts at 6.
        /// </summary>
        public void Init()
        {
            VectorByBlock = new Dictionary<Vector<int>, Vector<double>>();
            CountPerLength = 6;
            EllipsoidFitting = null;
            Variance = double.MaxValue;
            FitCountLeft++;
        }
        public MagnetometerAutoCalibrater(double CompleteVarianceThreshold = 0.001, int MaxCount = 1000, int FitThreshold = 0, int FitCountLeft = 5)
        {
            this.CompleteVarianceThreshold = CompleteVarianceThreshold;
            this.MaxCount = MaxCount;
            // 0 stands for the default threshold of 100.
            this.FitThreshold = FitThreshold == 0 ? 100 : FitThreshold;
            this.FitCountLeft = FitCountLeft;
            NewBlock = 0;
            NewBlockAccumulation = 0;
            LastTimestamp = Extension.ToTimestampMilliseconds(DateTime.Now);
            Lock = false;
            Init();
        }
        protected void Fit()
        {
            NewBlock = 0;
            NewBlockAccumulation = 0;
            var LastComplete = Complete;
            var LastEllipsoidFitting = EllipsoidFitting;
            var LastVariance = Variance;

            EllipsoidFitting = IMU.EllipsoidFitting.Fit(VectorByBlock.Values);
           
            // After a failure EllipsoidFitting stays null, so Complete reads false and Map passes
            // vectors through unchanged until a later fit succeeds.
            if (EllipsoidFitting == null)
            {
                Log.Write("zaldarel EllipsoidFitting Fail");
                return;
            }

            var v = new double[VectorByBlock.Count];
            int n = 0;
            // Lengths are taken after EllipsoidFitting.Map, and their variance decides Complete.
            foreach (var Vector in VectorByBlock.Values) v[n++] = EllipsoidFitting.Map(Vector).Length;
            Variance = v.Variance();
            Log.Write("zaldarel EllipsoidFitting Successed Variance " + Variance.ToString());
            if (Complete) FitCountLeft--;

            // A complete fit followed by a worse one is treated as interference: Init discards the
            // samples, the earlier fit and variance are restored, and Lock stops further updates.
            if (LastComplete && !Complete)
            {
                Log.Write("zaldarel EllipsoidFitting Interfered, Back To Last Fitting And Lock");
                Lock = true;
                Init();
                EllipsoidFitting = LastEllipsoidFitting;
                Variance = LastVariance;
                return;
            }
            if(FitCountLeft<=0)
            {
                Log.Write("zaldarel EllipsoidFitting Finished And Lock");
                Lock = true;
                // The locked path of Update never reads the samples, so they are dropped.
                VectorByBlock = null;
                return;
            }
        }
        protected void Add(Vector<double> Mag, Boolean TryFitIfNewBlock = true)
        {
            Log.Write("Mag: " + Mag.ToString() + " Length:" + Mag.Length.ToString() + " Count:" + VectorByBlock.Count.ToString());
            var v = Key(Mag);
            // An existing key keeps only its newest sample, so the dictionary never holds two
            // samples for one key.
            if (VectorByBlock.ContainsKey(v)) VectorByBlock[v] = Mag;
            else
            {
                VectorByBlock.Add(v, Mag);
                if (TryFitIfNewBlock)
                {
                    NewBlock++;
                    var NewTimestamp = Extension.ToTimestampMilliseconds(DateTime.Now);
                    // Each new key adds the count of new keys since the last fit, multiplied by
                    // the seconds since the previous new key; a third new key arriving 0.5 s after
                    // the second adds 1.5.
                    NewBlockAccumulation += NewBlock * (NewTimestamp - LastTimestamp) / 1000d;
                    LastTimestamp = NewTimestamp;
                    Log.Write(@"zaldarel MagnetometerAutoCalibrater NewBlock: " + NewBlock.ToString());
                    // MaxCount / 8 is integer division, giving 125 for the default 1000.
                    if (VectorByBlock.Count > MaxCount / 8 && NewBlockAccumulation >= FitThreshold) Fit();
                }

            }
        }
        public Boolean Update(Vector<double> Mag)
        {
            Log.Write("Mag: " + Mag.ToString());
            if (Lock)
            {
                if (EllipsoidFitting == null) throw new Exception("zaldarel EllipsoidFitting Null");
                return true;
            }
            if (VectorByBlock.Count < MaxCount)
            {
                if (VectorByBlock == null)
                {
                    return false;
                }
                Add(Mag);
                return Complete;
            }
            else
            {
                // With the dictionary full, a fit runs first. If that fit finished and dropped the
                // samples, the call returns at once; otherwise CountPerLength drops by one and all
                // samples are re-keyed, and samples whose new keys collide keep only the last one
                // added.
                Fit();
                if (VectorByBlock == null) return Complete;
                // LastVector is a view of the old dictionary, and replacing VectorByBlock before
                // the loop means the loop enumerates a dictionary that no longer changes.
                var LastVector = VectorByBlock.Values;
                CountPerLength--;
                VectorByBlock = new Dictionary<Vector<int>, Vector<double>>();
                // TryFitIfNewBlock false keeps the rebuild from counting new keys or triggering a
                // fit.
                foreach (var v in LastVector) Add(v, false);
                Add(Mag, false);
                return Complete;
            }

        }
        public Vector<double> Map(Vector<double> Vector)
        {
            // Without a fit, vectors pass through unchanged.
            return EllipsoidFitting?.Map(Vector) ?? Vector;
        }
    }
}
