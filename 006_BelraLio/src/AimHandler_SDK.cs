using UnityEngine;
using zaldarel.Bow;

namespace BelraLio
{
    /// <summary>
    /// The SDK device's attitude: IMU frames run through the same Axis9Handler the app's
    /// AimHandler uses. Attitudes go to the helper's rotation event (Euler angles for a six-axis
    /// setting), calibration records to ValsaNiaNetwork under the device's MAC.
    /// </summary>
    public class AimHandler_SDK : MonoBehaviour
    {
        public ValsaNiaHelper valsaNiaHelper;

        /// <summary>
        /// IMU frames a gyroscope calibration takes, as in AimHandler.
        /// </summary>
        const int GyrCalibrateTotalCount = 2000;

        AxisBaseHandler axisHandler;
        int gyrCalibrateCount;
        bool gyrCalibrating;
        bool magCalibrating;

        void Awake()
        {
            axisHandler = new Axis9Handler(OnRotation, OnGyrSample, record => valsaNiaHelper.valsaNiaNetwork.SaveCalibrateRecord(valsaNiaHelper.GetMacAddress(), record));
            axisHandler.Init();
        }

        void Update()
        {
            if (magCalibrating && axisHandler.IsMagCompleted())
            {
                magCalibrating = false;
                StartCoroutine(axisHandler.SaveMag());
            }
        }

        void OnRotation(zaldarel.Geometry.Quaternion o0Quat)
        {
            Quaternion rotation = o0Quat.ToUnityQuaternion();
            if (valsaNiaHelper.bluetoothAim.sensorAxisType == SensorAxisType.SixAxisSensor)
                valsaNiaHelper.InvokeOnSixAxisRotationUpdate(rotation.eulerAngles);
            else
                valsaNiaHelper.InvokeOnRotationUpdate(rotation);
        }

        /// <summary>
        /// The calibration ends by itself after GyrCalibrateTotalCount frames.
        /// </summary>
        void OnGyrSample()
        {
            if (++gyrCalibrateCount >= GyrCalibrateTotalCount) StopGyrCalibration();
        }

        internal void OnDataReceived(byte[] bytes)
        {
            axisHandler.Update(bytes);
        }

        /// <summary>
        /// Restores the device's saved calibration, if there is one.
        /// </summary>
        internal void LoadCalibrateRecord()
        {
            valsaNiaHelper.valsaNiaNetwork.GetCalibrateRecord(valsaNiaHelper.GetMacAddress(), record =>
            {
                if (!string.IsNullOrEmpty(record)) axisHandler.ResumeCalibrateRecord(record);
            });
        }

        public void StartGyrCalibration()
        {
            gyrCalibrateCount = 0;
            gyrCalibrating = true;
            axisHandler.ResetGyr();
            axisHandler.CalibrateGyr(true);
        }

        /// <summary>
        /// A calibration that ran to the end is saved; one stopped early is dropped.
        /// </summary>
        public void StopGyrCalibration()
        {
            if (!gyrCalibrating) return;
            gyrCalibrating = false;
            axisHandler.CalibrateGyr(false);
            if (gyrCalibrateCount >= GyrCalibrateTotalCount)
                StartCoroutine(axisHandler.SaveGyr());
            else
                axisHandler.ResetGyr();
        }

        public bool IsGyrCalibrating()
        {
            return gyrCalibrating;
        }

        /// <summary>
        /// Percent of the calibration done, 0 to 100.
        /// </summary>
        public float GetGyrProgress()
        {
            return Mathf.Min(100f, gyrCalibrateCount * 100f / GyrCalibrateTotalCount);
        }

        public bool IsGyrCompleted()
        {
            return axisHandler.IsGyrCompleted();
        }

        public void StartMagCalibration()
        {
            axisHandler.ResetMag();
            magCalibrating = true;
        }

        public bool IsMagCompleted()
        {
            return axisHandler.IsMagCompleted();
        }

        public void DoIdentity()
        {
            axisHandler.DoIdentity();
        }
    }
}
