/*
 * Predicts the next position of a tracked point from successive positions. The first three Update
 * calls only collect samples and return the input unchanged. The third call derives the initial
 * velocity and acceleration and clears the sample list, which switches later calls to prediction
 * mode. From then on, each call extrapolates one step from velocity plus a weighted change in
 * acceleration, smooths that step with one UKF per axis, and adds the result to the current
 * location.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnscentedKalmanFilter;

namespace o0InfraredLocate.CALRAREX
{
    public class SimpleLocationEstimation
    {
        private Vector2 上一帧;
        private Vector2 上一帧速度;
        private Vector2 上一帧加速度;
        private List<Vector2> 匀速运动初始化数据;

        public Vector2 Predict;

        /// <summary>
        /// This is the weight on the change in acceleration. A value of 0 makes the step speed plus
        /// acceleration.
        /// </summary>
        private readonly float 速度变加速度折算系数;
        private UKF _ukfX;
        private UKF _ukfY;


        public SimpleLocationEstimation(float accChangeScale = 1)
        {
            匀速运动初始化数据 = new List<Vector2>();
            速度变加速度折算系数 = accChangeScale;
            _ukfX = new UKF(0);
            _ukfY = new UKF(0);
        }

        public Vector2 Update(Vector2 loc)
        {
            // A null list marks the end of the warm-up phase.
            if(匀速运动初始化数据 == null)
            {
                var nowSpeed = loc - 上一帧;
                var nowAcc = nowSpeed - 上一帧速度;
                // Example with scale 1 and samples 0, 1, 3, then location 6: nowSpeed = 3, nowAcc
                // = 1, dAcc = 1 + (1 - 1) * 1 = 1, and pr = 4 is fed to the filter.
                var dAcc = nowAcc + (nowAcc - 上一帧加速度) * 速度变加速度折算系数;
                var pr = nowSpeed + dAcc;
                _ukfX.Update(new double[] { pr.x });
                _ukfY.Update(new double[] { pr.y });
                var prediction = loc + new Vector2((float)_ukfX.getState()[0], (float)_ukfY.getState()[0]);
                // The stored state is updated only after the prediction, so the next call compares
                // against this frame.
                上一帧速度 = nowSpeed;
                上一帧加速度 = nowAcc;
                上一帧 = loc;

                return Predict = prediction;
            }
            else
            {
                if(匀速运动初始化数据.Count < 2)
                {
                    匀速运动初始化数据.Add(loc);
                }
                else
                {
                    匀速运动初始化数据.Add(loc);
                    // For samples p0, p1 and p2, the speeds are p1 - p0 and p2 - p1. The last
                    // speed becomes the velocity, and the difference between the two speeds
                    // becomes the acceleration.
                    var speeds = new[]
                    {
                        匀速运动初始化数据.ElementAt(1) - 匀速运动初始化数据.ElementAt(0),
                        匀速运动初始化数据.ElementAt(2) - 匀速运动初始化数据.ElementAt(1)
                    };
                    上一帧 = loc;
                    上一帧速度 = speeds[1];
                    上一帧加速度 = speeds[1] - speeds[0];
                    匀速运动初始化数据 = null;
                }

                return Predict = loc;
            }
        }
    }
}
