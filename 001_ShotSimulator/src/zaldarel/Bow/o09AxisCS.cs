/*
 * Fuses gyroscope, accelerometer and magnetometer samples into an attitude quaternion with a
 * variance-weighted filter. Update appends a state to a rolling history, smooths the acc and mag
 * readings, and passes the previous and new state to Process9Axis. Process9Axis predicts from the
 * gyro and corrects toward acc and mag by variance ratios. Process9Axis2 is a second fusion step
 * with separate gyro, acc, mag and combined variances, plus an acc variance override that OnShot
 * sets and ShakeFrame counts down. SetIdentity recalibrates the static reference vectors from
 * recent samples, and every instance shares those vectors and QuaTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using zaldarel;

namespace zaldarel.Bow
{
    public class o09AxisCS
    {
        public class State
        {
            public long TimeGap;
            public Vector3 Gyr;

            public Vector3 Acc = AccIdentity;
            public Vector3 AccSmooth = AccIdentity;
            public Vector3 Mag = MagIdentity;
            public Vector3 MagSmooth = MagIdentity;
            public Quaternion Qua = Quaternion.identity;

            public Quaternion QuaSmooth = Quaternion.identity;
            public double Variance = 1;
            public double GapMS;
            public double GyrVariance = 1;
            public double AccVariance = 1;
            public double MagVariance = 1;
            public Quaternion QuaAccMag = Quaternion.identity;
            public int QuaAccMagCount;
            public double AccMagVariance = 1;
            public double TotalVariance = 1;
        }

        /// <summary>
        /// Angles in degrees within 0 to 360, derived from the previous state's attitude at the end
        /// of each fusion step.
        /// </summary>
        public float x;
        public float y;
        public float z;

        private long TimeGapOld;
        private int ShakeFrame;
        private int AccVarianceInput;

        o0Project.Variance HardwareVarianceGyr = new o0Project.Variance(1000);
        o0Project.Variance HardwareVarianceAcc = new o0Project.Variance(1000);
        o0Project.Variance HardwareVarianceMag = new o0Project.Variance(1000);

        public List<State> States = new List<State>();

        o0Aien.o0WeightedAverageFilterVector3 AccFilter = new o0Aien.o0WeightedAverageFilterVector3(1);
        o0Aien.o0WeightedAverageFilterVector3 MagFilter = new o0Aien.o0WeightedAverageFilterVector3(1);

        /// <summary>
        /// Added to the predicted variance in Process9Axis through this.diff, because a local diff
        /// there shadows this field.
        /// </summary>
        public double diff = 0.001;

        public o09AxisCS()
        {
            // Fills indexes 0 and 1, which Process9Axis2 overwrites. Because QuaTest is static,
            // each new instance appends two more entries.
            QuaTest.Add(Quaternion.identity);
            QuaTest.Add(Quaternion.identity);
        }

        public Quaternion Update(
            Vector3 Acc,
            Vector3 Gyr,
            Vector3 Mag,
            long TimeGap
        )
        {
            // Last is taken before the new state is added; on an empty history it is a fresh
            // default State.
            var Last = States.LastOrDefault() ?? new State();
            States.Add(new State());
            // Keeps at most 200 states by dropping the oldest, which bounds how far OnShot can
            // track back.
            if (States.Count > 200)
            {
                States.RemoveAt(0);
            }

            var state = States.Last();
            state.Acc = Acc;
            state.AccSmooth = AccFilter.Update(Acc);
            state.Gyr = Gyr;
            state.Mag = Mag;
            state.MagSmooth = MagFilter.Update(Mag);
            state.TimeGap = TimeGap;
            // The first sample has no predecessor, so it returns identity without running the
            // filter.
            if (States.Count <= 1)
            {
                return Quaternion.identity;
            }

            return Process9Axis(Last, state);
        }

        public void OnShot(int TrackBack, int ShakeFrame, int AccVarianceInput)
        {
            // AccVarianceInput overrides the acc variance in Process9Axis2 until ShakeFrame calls
            // of it have counted down to zero.
            this.AccVarianceInput = AccVarianceInput;
            // Reprocesses the newest TrackBack states pairwise through Process9Axis. For 10 states
            // and TrackBack 4 the pairs are (6,7), (7,8) and (8,9); TrackBack 0 or 1 runs nothing.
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

            this.ShakeFrame = ShakeFrame;
            Debug.Log("OnShot");
        }

        public static List<Quaternion> QuaTest = new List<Quaternion>();

        public Quaternion Process9Axis(State Last, State state)
        {
            Vector3 Acc = state.Acc;
            Vector3 Gyr = state.Gyr;
            Vector3 Mag = state.Mag;
            long TimeGap = state.TimeGap;

            HardwareVarianceGyr.Update(Gyr.magnitude);
            HardwareVarianceAcc.Update(Vector3.Angle(state.Acc, Last.Acc));
            HardwareVarianceMag.Update(Vector3.Angle(state.Mag, Last.Mag));
            // Gyro prediction: Unity eulerAngles are in degrees, so Gyr times TimeGap acts as a
            // rotation in degrees applied after the previous attitude.
            Quaternion QuaTemp = Last.Qua * new Quaternion()
            {
                eulerAngles = Gyr * TimeGap
            };
            double diff = 5;
            double diff2 = 5;
            // Prediction variance grows with the cube of the rotation: a 10 degree step with
            // Last.Variance 1 gives 1 + 27 + 0.001 = 28.001.
            double variAcc = Last.Variance + Math.Pow((Gyr * TimeGap).magnitude * 0.3,3)  + this.diff;
            // variMag takes the larger of the rotation and the change in smoothed acc direction.
            // It adds a term that grows fast as the smoothed acc length leaves 1, so a length of
            // 1.2 adds (0.2*5)^4 = 1.
            double variMag = Math.Max((Gyr * TimeGap).magnitude, Vector3.Angle(state.AccSmooth, Last.AccSmooth)) * 1 +
                             Math.Pow(Math.Abs(state.AccSmooth.magnitude - 1) / 1 * diff, 4) ;
            // variQuase starts at 10 and rises the same way as the smoothed mag length leaves 1.
            double variQuase = 10 + Math.Pow(Math.Abs(state.MagSmooth.magnitude - 1) / 1 * diff2, 4) ;

            state.Variance = variAcc;

            // Combines prediction and measurement variance as a*b/(a+b): 28 with 2 + 10 gives
            // 28*12/40 = 8.4.
            state.Variance = state.Variance * (variMag + variQuase) / (state.Variance + (variMag + variQuase));

            if (double.IsNaN(variAcc)) variAcc = double.MinValue;
            if (double.IsNaN(variMag)) variMag = double.MinValue;
            if (double.IsNaN(variQuase)) variQuase = double.MinValue;

            if (double.IsNaN(state.Variance)) state.Variance = double.MinValue;
            var qAcMg = o0Project.o0.FormQuaternion(
                AccIdentity,
                MagIdentity,
                state.AccSmooth,
                state.MagSmooth, (float) (variMag / (variMag + variQuase)));
            // varTemp moves the gyro prediction toward qAcMg, so a less certain prediction follows
            // the measurement more. With variAcc 28, variMag 2 and variQuase 10 it is 28/38, about
            // 0.737.
            double varTemp = (variAcc / (variAcc + Math.Max(variMag, variQuase)));
            double varTemp2 = (variAcc / (variAcc + Math.Min(variMag, variQuase)));
            var QuaTemp2 = Quaternion.Slerp(
                QuaTemp,
                qAcMg,
                (float) (varTemp)
            ).normalized;
            if (float.IsNaN(QuaTemp2.w))
            {
                QuaTemp2 = Last.Qua;
            }

            // fddf is chosen so that varTemp + (1 - varTemp) * fddf equals varTemp2. With varTemp2
            // = 28/30, about 0.933, fddf is about 0.747.
            double fddf = (varTemp2 - varTemp) / (1 - varTemp);
            // The second correction uses the acc reference when variMag is below variQuase, and
            // the mag reference otherwise.
            state.Qua = variMag < variQuase
                ? o0Project.o0.FormQuaternion(QuaTemp2, AccIdentity, state.AccSmooth, ((float) fddf))
                : o0Project.o0.FormQuaternion(QuaTemp2, MagIdentity, state.MagSmooth, ((float) fddf));
            if (float.IsNaN(state.Qua.w))
            {
                state.Qua = Last.Qua;
            }

            // QuaSmooth moves 30 percent of the way from the previous smoothed attitude to the new
            // one at each step.
            state.QuaSmooth = Quaternion.Slerp(
                Last.QuaSmooth,
                state.Qua,
                0.3f
            );

            Vector3 forward = Last.Qua * Vector3.forward;
            Vector3 up = Last.Qua * Vector3.up;
            // Atan gives -90 to 90 degrees; adding 90 when the denominator is negative and 270
            // otherwise places the angle in 0 to 360. For example, up.y = up.z = 1 gives 45 + 270
            // = 315.
            x = Mathf.Atan(up.y / up.z) / 3.1415926f * 180 + (up.z < 0 ? 90 : 270);
            y = Mathf.Atan(forward.z / forward.x) / 3.1415926f * 180 + (forward.x < 0 ? 90 : 270);
            z = Mathf.Atan(up.y / up.x) / 3.1415926f * 180 + (up.x < 0 ? 90 : 270);

            return state.Qua;
        }

        public Quaternion Process9Axis2(State Last, State state)
        {
            Vector3 Acc = state.Acc;
            Vector3 Gyr = state.Gyr;
            Vector3 Mag = state.Mag;
            long TimeGap = state.TimeGap;

            HardwareVarianceGyr.Update(Gyr.magnitude);
            HardwareVarianceAcc.Update(Vector3.Angle(state.Acc, Last.Acc));
            HardwareVarianceMag.Update(Vector3.Angle(state.Mag, Last.Mag));
            Quaternion QuaTemp = Last.Qua * new Quaternion()
            {
                eulerAngles = Gyr * TimeGap
            };


            Quaternion QuaAcc = default;
            QuaAcc.SetFromToRotation(Last.Acc, Acc);
            QuaAcc.w *= -1;
            Quaternion QuaMag = default;
            QuaMag.SetFromToRotation(Last.Mag, Mag);
            QuaMag.w *= -1;

            double diff = 360;
            double diff2 = 360;
            // variGyr is sqrt(rotation + 0.225), so it exceeds 2 once a single step rotates more
            // than 3.775 degrees. variGyr2 is (0.001 + 0.3 * rotation) squared.
            double variGyr = Math.Pow((Gyr * TimeGap).magnitude + 0.225,0.5);
            double variGyr2 = Math.Pow(0.001 + (Gyr * TimeGap).magnitude * 0.3,2);
            // A nonzero AccVarianceInput replaces the computed acc variance. Otherwise, a smoothed
            // acc length off 1 by more than 0.1 adds a huge term: a length of 1.15 adds 54^4,
            // about 8.5 million.
            double variAcc = AccVarianceInput != 0
                ? AccVarianceInput
                : Math.Max(Math.Pow((Gyr * TimeGap).magnitude, 1), 1) +
                  (Math.Abs(state.AccSmooth.magnitude - 1) > 0.1
                      ? Math.Pow(Math.Abs(state.AccSmooth.magnitude - 1) / 1 * diff, 4)
                      : 0);
            double variQuase = 9 +
                               (Math.Abs(state.MagSmooth.magnitude - 1) > 0.1
                                   ? Math.Pow(Math.Abs(state.MagSmooth.magnitude - 1) * diff2, 4)
                                   : 0);

            if (double.IsNaN(variGyr)) variGyr = double.MinValue;
            if (double.IsNaN(variAcc)) variAcc = double.MinValue;
            if (double.IsNaN(variQuase)) variQuase = double.MinValue;

            if (double.IsNaN(state.GyrVariance)) state.GyrVariance = double.MinValue;
            if (double.IsNaN(state.AccVariance)) state.AccVariance = double.MinValue;
            if (double.IsNaN(state.MagVariance)) state.MagVariance = double.MinValue;


            var qAcMg = o0Project.o0.FormQuaternion(
                AccIdentity,
                MagIdentity,
                state.AccSmooth,
                state.MagSmooth, 1f);

            double sumVar = variAcc + variQuase;

            // On a fast step, the combined acc/mag estimate resets to the gyro prediction with
            // variance 25. Otherwise its variance grows by at most 1 per step, capped at 10000;
            // the estimate then blends toward qAcMg and the variance shrinks as a*b/(a+b).
            if (variGyr > 2)
            {
                state.AccMagVariance = 25;
                state.QuaAccMag = QuaTemp;
            }
            else
            {
                state.AccMagVariance = Math.Min(Last.AccMagVariance + Math.Max(variGyr - 1, 0),
                    10000);
                state.QuaAccMag =
                    Quaternion.Slerp(Last.QuaAccMag, qAcMg,
                        (float) (state.AccMagVariance / (state.AccMagVariance + sumVar)));


                state.AccMagVariance = state.AccMagVariance * sumVar / (state.AccMagVariance + sumVar);
            }


            // Gyro variance is predicted, then combined with variGyr: a last value of 1 with
            // variGyr 0.5 gives 1.5, then 1.5*0.5/2 = 0.375.
            state.GyrVariance = Math.Min(Last.GyrVariance + variGyr, 10000);
            state.GyrVariance = state.GyrVariance * variGyr / (state.GyrVariance + variGyr);

            // The mag correction runs before the acc one, so acc is applied last. Each weight is
            // prior/(prior + measurement): prior 1 with variQuase 9 gives a weight of 0.1 and
            // leaves a variance of 0.9.
            state.MagVariance = Math.Min(Last.MagVariance + variGyr2, 10000);
            state.Qua = o0Project.o0.FormQuaternion(
                QuaTemp,
                MagIdentity,
                state.MagSmooth,
                ((float) (state.MagVariance / (state.MagVariance + variQuase))));
            state.MagVariance = state.MagVariance * variQuase / (state.MagVariance + variQuase);


            state.AccVariance = Math.Min(Last.AccVariance + variGyr2, 10000);
            state.Qua = o0Project.o0.FormQuaternion(
                state.Qua,
                AccIdentity,
                state.AccSmooth, ((float) (state.AccVariance / (state.AccVariance + variAcc))));
            state.AccVariance = state.AccVariance * variAcc / (state.AccVariance + variAcc);

            if (float.IsNaN(state.Qua.w))
            {
                state.Qua = Last.Qua;
            }

            state.QuaSmooth = Quaternion.Slerp(
                Last.QuaSmooth,
                state.Qua,
                0.3f
            );

            Vector3 forward = Last.Qua * Vector3.forward;
            Vector3 up = Last.Qua * Vector3.up;
            x = Mathf.Atan(up.y / up.z) / 3.1415926f * 180 + (up.z < 0 ? 90 : 270);
            y = Mathf.Atan(forward.z / forward.x) / 3.1415926f * 180 + (forward.x < 0 ? 90 : 270);
            z = Mathf.Atan(up.y / up.x) / 3.1415926f * 180 + (up.x < 0 ? 90 : 270);

            // QuaTest holds an acc/mag-only attitude and the combined estimate for inspection;
            // nothing else in this class reads them.
            QuaTest[0] = o0Project.o0.FormQuaternion(
                AccIdentity,
                MagIdentity,
                state.AccSmooth,
                state.MagSmooth, (float) (variAcc / (variAcc + variQuase)));

            QuaTest[1] = state.QuaAccMag;


            // Counts down the override: with ShakeFrame 3, the next three calls use
            // AccVarianceInput and the third one clears it.
            if (ShakeFrame > 0)
            {
                ShakeFrame--;
                if (ShakeFrame == 0)
                {
                    AccVarianceInput = 0;
                }
            }

            // Unlike Process9Axis, this returns the smoothed attitude.
            return state.QuaSmooth;
        }

        public void Init()
        {
            // Requires at least one state; sets every variance field of the newest state to 1000.
            States.Last().Variance = 1000;

            States.Last().AccVariance = 1000;
            States.Last().GyrVariance = 1000;
            States.Last().MagVariance = 1000;
            States.Last().AccMagVariance = 1000;
            States.Last().TotalVariance = 1000;
        }

        public static Vector3 AccIdentity = new Vector3(0, -1, 0);
        public static Vector3 MagIdentity = new Vector3(-1, 2, 0).normalized;
    
        public Quaternion SetIdentity()
        {
            // Averages up to the 50 newest samples; with 120 states it uses indexes 70 to 119. The
            // raw averages, not normalised, become the static references shared by all instances.
            int temp = Math.Min(States.Count, 50);
            Vector3 AccIdentityTemp = Vector3.zero, MagIdentityTemp = Vector3.zero;
            for (int i = States.Count - temp; i < States.Count; i++)
            {
                AccIdentityTemp += States[i].Acc;
                MagIdentityTemp += States[i].Mag;
            }

            AccIdentityTemp /= temp;
            MagIdentityTemp /= temp;
            AccIdentity = AccIdentityTemp;
            MagIdentity = MagIdentityTemp;
            // The newest state becomes identity with near-zero variances, so later steps start
            // from a confident estimate at this attitude.
            States.Last().Qua = Quaternion.identity;
            States.Last().QuaSmooth = Quaternion.identity;
            States.Last().Variance = 0.0000001;

            States.Last().AccVariance = 0.0000001;
            States.Last().GyrVariance = 0.0000001;
            States.Last().MagVariance = 0.0000001;
            States.Last().QuaAccMag = Quaternion.identity;
            States.Last().QuaAccMagCount = 0;
            States.Last().AccMagVariance = 0.0000001;
            States.Last().TotalVariance = 0.0000001;

            return States.Last().Qua;
        }

        public State getLastState()
        {
            return States.Last();
        }
    }
}
