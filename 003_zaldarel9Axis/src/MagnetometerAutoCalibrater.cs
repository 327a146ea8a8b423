/*
 * Collects magnetometer readings, at most one per block key, and refits an ellipsoid whenever
 * enough new blocks arrive quickly enough. Update is the entry point: it adds readings until
 * MaxCount blocks exist, then fits and re-buckets the stored readings with CountPerLength lowered
 * by one. Fit locks the calibrater once enough complete fits have occurred, or when a complete fit
 * turns incomplete. Map applies the current fit, or returns the input unchanged while no fit
 * exists.
 */
using zaldarel.Geometry;
using zaldarel.Num;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zaldarel._9Axis
{
    public partial class MagnetometerAutoCalibrater
    {
        public int MaxCount;
        /// <summary>
        /// A later reading with an existing key replaces the stored one, so each block keeps its
        /// latest reading.
        /// </summary>
        public Dictionary<Vector<int>, Vector<double>> VectorByBlock;
        //最少維持密度
        public double CountPerLength;
        public int NewBlock;
        /// <summary>
        /// Each new block adds NewBlock times the seconds since the previous new block; a third new
        /// block arriving 500 ms later adds 3 × 0.5 = 1.5.
        /// </summary>
        public double NewBlockAccumulation;
        public long LastTimestamp;
        /// <summary>
        /// 每秒新磚塊大於FitThreshold則重擬
        /// </summary>
        public int FitThreshold;

        public EllipsoidFitting EllipsoidFitting;

        public bool Complete => EllipsoidFitting != null && Variance < 0.001;
        public double Variance;
        public int FitCountLeft;
        public bool Lock;
        /// <summary>
        /// FitCountLeft is incremented rather than reset, so the constructor's default of 3 ends at
        /// 4.
        /// </summary>
        public void Init()
        {
            VectorByBlock = new Dictionary<Vector<int>, Vector<double>>();
            CountPerLength = 6;
            EllipsoidFitting = null;
            Variance = double.MaxValue;
            FitCountLeft += 1;
        }
        /// <param name="FitThreshold">每一秒有足夠(fitThershold)個新Block才擬</param>
        /// <param name="FitCountLeft">計算完成後再多幾次</param>
        public MagnetometerAutoCalibrater(int MaxCount = 1000, int FitThreshold = 0, int FitCountLeft = 3)
        {
            this.MaxCount = MaxCount;
            // Zero selects the default threshold of 100.
            this.FitThreshold = (FitThreshold == 0 ? 100 : FitThreshold);
            this.FitCountLeft = FitCountLeft;
            NewBlock = 0;
            NewBlockAccumulation = 0;
            LastTimestamp = DateTime.Now.ToTimestampMilliseconds();
            Lock = false;
            Init();
        }
        protected void Fit()
        {
            NewBlock = 0;
            NewBlockAccumulation = 0;

            var lastComplete = Complete;
            var lastFit = EllipsoidFitting;
            var lastVariance = Variance;
            // A fit that fails to converge leaves the previous fit, variance and counters in
            // place.
            EllipsoidFitting = EllipsoidFitting.Fit(VectorByBlock.Values);
            if (EllipsoidFitting == null)
            {
                EllipsoidFitting = lastFit;
                return;
            }
            var singleDistances = new double[VectorByBlock.Count];
            int i = 0;
            // Spread of the lengths of the mapped readings; Complete needs this below 0.001.
            foreach (var item in VectorByBlock.Values) singleDistances[i++] = EllipsoidFitting.Map(item).Length;
            Variance = singleDistances.Variance();

            if (Complete) FitCountLeft -= 1;
            // A complete fit turning incomplete clears the samples but restores the previous fit
            // and variance, then locks.
            if (lastComplete && !this.Complete)
            {
                Init();
                Variance = lastVariance;
                Lock = true;
                EllipsoidFitting = lastFit;
            }
            else if (FitCountLeft <= 0)
            {
                // Dropping the samples makes every later Update return through the Lock branch.
                Lock = true;
                VectorByBlock = null;
            }
        }
        protected void Add(Vector<double> Mag, bool TryFitIfNewBlock = true)
        {
            var block = Key(Mag);
            if (VectorByBlock.ContainsKey(block)) VectorByBlock[block] = Mag;
            else
            {
                VectorByBlock.Add(block, Mag);
                if (TryFitIfNewBlock)
                {
                    //多一個block貢獻1點fwight
                    NewBlock++;
                    var now = DateTime.Now.ToTimestampMilliseconds();
                    NewBlockAccumulation += (NewBlock * (now - LastTimestamp)) / 1000d;
                    LastTimestamp = now;
                    // Fits only above MaxCount/8 blocks (125 by default) and once the accumulation
                    // reaches FitThreshold; Fit clears both counters.
                    if (VectorByBlock.Count > MaxCount / 8 && NewBlockAccumulation >= FitThreshold) Fit();
                }
            }
        }
        public bool Update(Vector<double> Mag)
        {
            if (Lock)
            {
                // A locked calibrater always reports success, or throws if it holds no fit.
                if (EllipsoidFitting == null) throw new Exception("zaldarel EllipsoidFitting Null");
                return true;
            }
            if (VectorByBlock.Count < MaxCount)
            {
                if (VectorByBlock == null) return false;
                Add(Mag);
                return Complete;
            }

            // Re-adding passes false, so rebuilding neither triggers fits nor changes the
            // accumulation.
            Fit();
            if (VectorByBlock == null) return Complete;
            var list = VectorByBlock.Values;
            CountPerLength -= 1;
            VectorByBlock = new Dictionary<Vector<int>, Vector<double>>();
            foreach (var item in list) Add(item, false);
            Add(Mag, false);
            return Complete;
        }
        public Vector<double> Map(Vector<double> Vector) => EllipsoidFitting?.Map(Vector) ?? Vector;
    }
}
