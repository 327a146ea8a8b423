using UnityEngine;

namespace o0Project
{
    /// <summary>
    /// Attitude helpers. An attitude q takes a reference vector to the vector measured in that
    /// attitude: q * id = meas.
    /// </summary>
    public static class o0
    {
        /// <summary>
        /// The attitude that takes the reference pair (accId, magId) to the measured pair (acc,
        /// mag). Two vectors over-determine a rotation, so two answers are blended: one matches acc
        /// exactly and turns about it to bring mag into the same plane, the other matches mag
        /// exactly and turns about it for acc. w is the share of the second: 0 trusts acc alone,
        /// 1 trusts mag alone.
        /// </summary>
        public static Quaternion FormQuaternion(Vector3 accId, Vector3 magId, Vector3 acc, Vector3 mag, float w)
        {
            var byAcc = Quaternion.LookRotation(acc, mag) * Quaternion.Inverse(Quaternion.LookRotation(accId, magId));
            var byMag = Quaternion.LookRotation(mag, acc) * Quaternion.Inverse(Quaternion.LookRotation(magId, accId));
            return Quaternion.Slerp(byAcc, byMag, w);
        }

        /// <summary>
        /// Turns q by the fraction t of the rotation that would make q * id point along meas; t 1
        /// gives an attitude that maps id exactly onto the direction of meas.
        /// </summary>
        public static Quaternion FormQuaternion(Quaternion q, Vector3 id, Vector3 meas, float t)
            => Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(q * id, meas), t) * q;
    }
}
