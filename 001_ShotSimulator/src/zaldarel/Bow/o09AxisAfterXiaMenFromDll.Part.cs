using System;
using System.Collections.Generic;
using System.Linq;
using zaldarel.Geometry;

namespace zaldarel.Bow
{
    public partial class o09AxisAfterXiaMenFromDll
    {
        /// <summary>
        /// Decodes one packet, stores it as the newest state and fuses it with the one before.
        /// Until the pre-processor has decoded a sample it hands back an empty one, and then the
        /// current attitude is returned unchanged; identity until two states exist. Once decoding
        /// runs every packet is a new sample, even one equal to the last (a device at rest).
        /// </summary>
        public Quaternion Update(IEnumerable<byte> gyrByte, IEnumerable<byte> accByte, IEnumerable<byte> magByte, byte min, byte sec, byte ms1, byte ms2)
        {
            var info = Attitude.Update(gyrByte, accByte, magByte, min, sec, ms1, ms2);
            if (info.Equals(default((Vector<double>, Vector<double>, Vector<double>, double))))
            {
                return States.Count == 0 ? Quaternion.Identity : States.Last().Qua;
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
        /// The filter of o09AxisCS.Process9Axis on double states: integrates the gyro onto the last
        /// attitude, then moves it toward the attitude given by the accelerometer and
        /// magnetometer, with weights from CalVariance. The OnShot override of the accelerometer
        /// variance counts down here.
        /// </summary>
        public Quaternion Process9Axis(State Last, State state)
        {
            GyrHardwareVariance.Update(state.Gyr);
            AccHardwareVariance.Update(state.Acc);
            MagHardwareVariance.Update(state.Mag);
            var (gyrVariance, accVariance, magVariance) = CalVariance(Last, state);
            state.GyrVariance = gyrVariance;
            state.AccVariance = accVariance;
            state.MagVariance = magVariance;

            // Gyr * TimeGap is read as Euler angles in degrees.
            var predicted = Last.Qua.ToUnityQuaternion() * UnityEngine.Quaternion.Euler((state.Gyr * state.TimeGap).ToUnityVector());
            var accMag = o0Project.o0.FormQuaternion(AccIdentity.ToUnityVector(), MagIdentity.ToUnityVector(),
                state.AccSmooth.ToUnityVector(), state.MagSmooth.ToUnityVector(), (float)(accVariance / (accVariance + magVariance)));
            // The noisier the gyro prediction, the further the result moves toward acc/mag; then
            // the more trusted reference vector pulls by the part of its weight not yet applied.
            double weight = gyrVariance / (gyrVariance + Math.Max(accVariance, magVariance));
            double weightTrusted = gyrVariance / (gyrVariance + Math.Min(accVariance, magVariance));
            var blended = UnityEngine.Quaternion.Slerp(predicted, accMag, (float)weight);
            float pull = (float)((weightTrusted - weight) / (1 - weight));
            var qua = (accVariance < magVariance
                ? o0Project.o0.FormQuaternion(blended, AccIdentity.ToUnityVector(), state.AccSmooth.ToUnityVector(), pull)
                : o0Project.o0.FormQuaternion(blended, MagIdentity.ToUnityVector(), state.MagSmooth.ToUnityVector(), pull)).Too0Quaternion();
            QuaCheck(ref qua, Last.Qua);
            state.Qua = qua;
            state.QuaSmooth = UnityEngine.Quaternion.Slerp(Last.QuaSmooth.ToUnityQuaternion(), state.Qua.ToUnityQuaternion(), 0.3f).Too0Quaternion();

            if (ShakeFrame > 0 && --ShakeFrame == 0)
            {
                AccVarianceInput = 0;
            }
            return state.Qua;
        }

        /// <summary>
        /// Uncertainty of the gyro prediction: the last fused variance, plus the cube of 0.3 times
        /// the step's rotation in degrees, plus diff. A 10 degree step adds 27.
        /// </summary>
        public double CalGyrVariance(State Last, State state)
        {
            return Last.Variance + Math.Pow((state.Gyr * state.TimeGap).Length * 0.3, 3) + diff;
        }

        /// <summary>
        /// Accelerometer trust drops with motion and with the distance of its magnitude from 1 g:
        /// a magnitude of 1.2 adds (0.2*5)^4 = 1. A nonzero AccVarianceInput from OnShot stands in
        /// for it until the shake frames have passed.
        /// </summary>
        public double CalAccVariance(State Last, State state)
        {
            if (AccVarianceInput != 0)
            {
                return AccVarianceInput;
            }
            return Math.Max((state.Gyr * state.TimeGap).Length, state.AccSmooth.Angle(Last.AccSmooth))
                   + Math.Pow(Math.Abs(state.AccSmooth.Length - 1) * 5, 4);
        }
    }
}
