/*
 * Connects aim input to the DuckHunter game. Start registers the static instance. It then
 * subscribes to CameraToLook rotation updates when AimHandler runs 9-axis, or to infrared position
 * updates otherwise; OnDestroy removes that handler. Rotations go to GameManager, infrared
 * positions move the CrossHair, and OnShooting passes throttled shots on to GameManager.
 */
using UnityEngine;

namespace DuckHunter
{
    public class ValsaNiaController : MonoBehaviour
    {
        public static ValsaNiaController Instance;

        // Use this for initialization
        void Start()
        {
            Instance = this;
            SimulateMouseController.ins?.RemoveOpenLocker("NotGame");
            if (AimHandler.ins)
            {
                // OnDestroy repeats this same test to decide which handler to remove.
                if (AimHandler.ins.bRuning9Axis())
                {
                    CameraToLook.ins.onParseRotation += OnRotationUpdate;
                }
                else
                {
                    InfraredDemo.infraredCameraHelper.OnPositionUpdate += OnVec2PositionUpdate;
                }
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            if (AimHandler.ins)
            {
                if (AimHandler.ins.bRuning9Axis())
                {
                    CameraToLook.ins.onParseRotation -= OnRotationUpdate;
                }
                else
                {
                    InfraredDemo.infraredCameraHelper.OnPositionUpdate -= OnVec2PositionUpdate;
                }
            }
        }

        public void OnRotationUpdate(Quaternion rotation)
        {
            GameManager.Instance?.OnModuleRotationUpdate(rotation);
        }

        public void OnVec2PositionUpdate(Vector2 p, Vector2 cameraLocation)
        {
            if (CrossHair.Instance)
            {
                CrossHair.Instance.transform.position = p;
            }
        }

        float _lastShootTime;
        public void OnShooting(float speed)
        {
            // Shots arriving while Time.time is still 0 are ignored.
            if (Time.time == 0)
            {
                return;
            }
            // The gun allows one shot per 0.2 s, other modes one per 1 s. Timing uses
            // realtimeSinceStartup, so timeScale has no effect. For example, gun shots at 10.00
            // and 10.15 s: the second is dropped.
            float intervalTime = GlobalData.MyDeviceMode == DeviceMode.Gun ? 0.2f : 1f;
            if (Time.realtimeSinceStartup - _lastShootTime < intervalTime)
            {
                return;
            }

            _lastShootTime = Time.realtimeSinceStartup;
            GameManager.Instance?.OnModuleShooting(speed, true);
        }

        public void ResetAim()
        {
            AutoResetView.DoIdentity();
        }
    }
}
