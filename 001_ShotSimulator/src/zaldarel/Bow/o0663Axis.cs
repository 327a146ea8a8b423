/*
 * Keeps a rolling list of State snapshots for the inertial unit on the bow, and hands raw-byte
 * decoding to an _663AxisPreProcessor built from the byte-index vectors. On a shot, OnShot replays
 * the most recent stored states pair by pair, oldest first, through Process9Axis. It also records
 * the shake-frame and accelerometer-variance settings it was given. Init and getLastState both
 * read the newest entry, so they need States to hold at least one state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using zaldarel.Geometry;
using zaldarel.Geometry2D.Float;
using Newtonsoft.Json;
using zaldarel.IMU;
using Quaternion = zaldarel.Geometry.Quaternion;

namespace zaldarel.Bow
{
    /// 弓上的惯性测量单元
    public partial class o0663Axis
    {
        private long TimeGapOld;//接受数据的上一时间点
        private double lastv;
        public List<State> States = new List<State>();
        public int StatesMaxCount = 1000;//最大缓存旧状态数量
        public double diff = 0.001;
        private int ShakeFrame;

        private int AccVarianceInput;
        public static List<UnityEngine.Quaternion> QuaTest = new List<UnityEngine.Quaternion>();
        public static Vector<double> AccIdentity = new Vector<double>(0, -1, 0);
        public static Vector<double> MagIdentity = new Vector<double>(-1, 2).Normalized;

        public float x;
        public float y;
        public float z;
        public _663AxisPreProcessor Attitude;

        public o0663Axis(Vector<int> Gyr1ByteIndex = default,
                    Vector<int> Gyr2ByteIndex = default,
                    Vector<int> Acc1ByteIndex = default,
                    Vector<int> Acc2ByteIndex = default,
                    Vector<int> MagByteIndex = default)
        {
            Attitude = new _663AxisPreProcessor(Gyr1ByteIndex, Gyr2ByteIndex
                    , Acc1ByteIndex, Acc2ByteIndex, MagByteIndex);
            // Every construction appends two identity rotations to the static QuaTest list, which
            // all instances share, so the list grows by two per instance.
            QuaTest.Add(UnityEngine.Quaternion.identity);
            QuaTest.Add(UnityEngine.Quaternion.identity);
        }

        public void OnShot(int TrackBack, int ShakeFrame, int AccVarianceInput)
        {
            this.AccVarianceInput = AccVarianceInput;
            // TrackBack is clamped to the number of stored states. With 5 states and TrackBack 3,
            // index is 2 and the pairs (2,3) and (3,4) are processed. TrackBack 10 becomes 5 and
            // starts at index 0.
            TrackBack = Math.Min(TrackBack, States.Count);
            var index = States.Count - TrackBack;
            State lastState = null;
            foreach (var i in global::zaldarel.Extension.Range(TrackBack))
            {
                var state = States[index + i];
                // The first state of the window only seeds lastState, so a window of n states
                // yields n-1 Process9Axis calls.
                if (lastState != null)
                {
                    Process9Axis(lastState, state);
                }
                lastState = state;
            }
            this.ShakeFrame = ShakeFrame;
            Debug.Log("OnShot");
        }

        public void Init()
        {
            // Enumerable.Last throws on an empty list, so at least one state must already be
            // stored. Only the newest state gets the value 1000 in place of its default variances
            // of 1.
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


        public class State
        {
            public Vector<double> Acc = AccIdentity;
            public Vector<double> AccSmooth = AccIdentity;
            public double TimeGap;
            public Vector<double> Gyr;
            public Vector<double> Mag = MagIdentity;
            public Vector<double> MagSmooth = MagIdentity;
            public Quaternion Qua = Quaternion.Identity;
            public Quaternion QuaSmooth = Quaternion.Identity;

            public double Variance = 1;
            public double GyrVariance = 1;
            public double AccVariance = 1;
            public double MagVariance = 1;
            public Quaternion QuaAccMag = Quaternion.Identity;
            public int QuaAccMagCount;
            public double AccMagVariance = 1;
            public double TotalVariance = 1;
            public double GapMS;
        }
    }
}
