using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using zaldarel.Geometry;
using Quaternion = zaldarel.Geometry.Quaternion;

namespace zaldarel.Bow
{
    public partial class o0663Axis
    {
        /// <summary>
        /// Decodes one packet of both gyros, both accelerometers and the magnetometer, stores it
        /// as the newest state and fuses it with the one before. Until the pre-processor has
        /// decoded a sample it hands back an empty one, and then the current smoothed attitude is
        /// returned unchanged; identity until two states exist. Once decoding runs every packet is
        /// a new sample, even one equal to the last (a device at rest).
        /// </summary>
        public Quaternion Update(IEnumerable<byte> gyr1Byte, IEnumerable<byte> gyr2Byte, IEnumerable<byte> acc1Byte, IEnumerable<byte> acc2Byte, IEnumerable<byte> magByte, byte min, byte sec, byte ms1, byte ms2)
        {
            var info = Attitude.Update(gyr1Byte, gyr2Byte, acc1Byte, acc2Byte, magByte, min, sec, ms1, ms2);
            if (info.Equals(default((Vector<double>, Vector<double>, Vector<double>, double))))
            {
                return States.Count == 0 ? Quaternion.Identity : States.Last().QuaSmooth;
            }
            var Last = States.LastOrDefault() ?? new State();
            var state = new State
            {
                Gyr = info.Item1,
                Acc = info.Item2,
                AccSmooth = info.Item2,
                Mag = info.Item3,
                MagSmooth = info.Item3,
                TimeGap = info.Item4
            };
            States.Add(state);
            if (States.Count > StatesMaxCount)
            {
                States.RemoveAt(0);
            }
            if (States.Count <= 1)
            {
                return Quaternion.Identity;
            }
            return Process9Axis(Last, state);
        }

        /// <summary>
        /// Sequential update: the gyro prediction is corrected first by the magnetometer, then by
        /// the accelerometer, so the accelerometer has the last say on tilt. Each correction's
        /// weight comes from the variance carried in the state, which then shrinks by the parallel
        /// rule a*b/(a+b). Returns the smoothed attitude.
        /// </summary>
        public Quaternion Process9Axis(State Last, State state)
        {
            var gyrStep = (state.Gyr * state.TimeGap).ToUnityVector();
            var predicted = Last.Qua.ToUnityQuaternion() * UnityEngine.Quaternion.Euler(gyrStep);
            double step = gyrStep.magnitude;
            double variGyr = Math.Pow(step + 0.225, 0.5);
            double variGyr2 = Math.Pow(0.001 + step * 0.3, 2);
            double accOff = Math.Abs(state.AccSmooth.Length - 1);
            double magOff = Math.Abs(state.MagSmooth.Length - 1);
            // A nonzero AccVarianceInput from OnShot stands in until ShakeFrame counts down to 0.
            double variAcc = AccVarianceInput != 0 ? AccVarianceInput : Math.Max(step, 1) + (accOff > 0.1 ? Math.Pow(accOff * 360, 4) : 0);
            double variMag = 9 + (magOff > 0.1 ? Math.Pow(magOff * 360, 4) : 0);
            Vector3 accId = AccIdentity.ToUnityVector(), magId = MagIdentity.ToUnityVector();
            Vector3 acc = state.AccSmooth.ToUnityVector(), mag = state.MagSmooth.ToUnityVector();

            // On fast rotation (variGyr over 2) the acc/mag estimate restarts from the prediction.
            if (variGyr > 2)
            {
                state.AccMagVariance = 25;
                state.QuaAccMag = predicted.Too0Quaternion();
            }
            else
            {
                double sumVar = variAcc + variMag;
                state.AccMagVariance = Math.Min(Last.AccMagVariance + Math.Max(variGyr - 1, 0), 10000);
                state.QuaAccMag = UnityEngine.Quaternion.Slerp(Last.QuaAccMag.ToUnityQuaternion(), o0Project.o0.FormQuaternion(accId, magId, acc, mag, 1f),
                    (float)(state.AccMagVariance / (state.AccMagVariance + sumVar))).Too0Quaternion();
                state.AccMagVariance = state.AccMagVariance * sumVar / (state.AccMagVariance + sumVar);
            }

            state.GyrVariance = Math.Min(Last.GyrVariance + variGyr, 10000);
            state.GyrVariance = state.GyrVariance * variGyr / (state.GyrVariance + variGyr);

            state.MagVariance = Math.Min(Last.MagVariance + variGyr2, 10000);
            var qua = o0Project.o0.FormQuaternion(predicted, magId, mag, (float)(state.MagVariance / (state.MagVariance + variMag)));
            state.MagVariance = state.MagVariance * variMag / (state.MagVariance + variMag);

            state.AccVariance = Math.Min(Last.AccVariance + variGyr2, 10000);
            qua = o0Project.o0.FormQuaternion(qua, accId, acc, (float)(state.AccVariance / (state.AccVariance + variAcc)));
            state.AccVariance = state.AccVariance * variAcc / (state.AccVariance + variAcc);

            state.Qua = float.IsNaN(qua.w) ? Last.Qua : qua.Too0Quaternion();
            state.QuaSmooth = UnityEngine.Quaternion.Slerp(Last.QuaSmooth.ToUnityQuaternion(), state.Qua.ToUnityQuaternion(), 0.3f).Too0Quaternion();

            // The angles are taken from Last.Qua, as in o09AxisCS.
            Vector3 forward = Last.Qua.ToUnityQuaternion() * Vector3.forward;
            Vector3 up = Last.Qua.ToUnityQuaternion() * Vector3.up;
            x = Mathf.Atan(up.y / up.z) / 3.1415926f * 180 + (up.z < 0 ? 90 : 270);
            y = Mathf.Atan(forward.z / forward.x) / 3.1415926f * 180 + (forward.x < 0 ? 90 : 270);
            z = Mathf.Atan(up.y / up.x) / 3.1415926f * 180 + (up.x < 0 ? 90 : 270);

            QuaTest[0] = o0Project.o0.FormQuaternion(accId, magId, acc, mag, (float)(variAcc / (variAcc + variMag)));
            QuaTest[1] = state.QuaAccMag.ToUnityQuaternion();

            if (ShakeFrame > 0 && --ShakeFrame == 0)
            {
                AccVarianceInput = 0;
            }
            return state.QuaSmooth;
        }
    }
}
