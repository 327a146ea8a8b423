/*
 * Routes aiming and shooting input into GameMananger. Start registers the instance, removes the
 * "NotGame" mouse locker and a frame later spawns an out-of-bounds checker; onInit subscribes to
 * 9-axis rotation or infrared screen points in single player and to the two-player point stream
 * otherwise, and OnDestroy unsubscribes by the same tests. Aim updates are dropped while the
 * simulated mouse is awake, and each player's shots are limited to one per real second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InfraredManager;
using System;
using WildAttack;

namespace WildAttack
{
    public class ValsaNiaController: MonoBehaviour
    {
        public static ValsaNiaController Instance;
        float _lastShootTime;
        float _lastShootTime_2P;
        // Start is called before the first frame update
        void Start()
        {
            Instance = this;
            SimulateMouseController.ins?.RemoveOpenLocker("NotGame");
            StartCoroutine(SetOutBoundChecker());
        }

        public void onInit()
        {
            // OnDestroy repeats these checks to pick what to unsubscribe, so the game type and
            // bRuning9Axis must give the same answer then as here.
            if(Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.SinglePlayer)
            {
                if (AimHandler.ins.bRuning9Axis())
                {
                    CameraToLook.ins.onParseRotation += OnRotationUpdate;
                }
                else
                {
                    InfraredDemo.infraredCameraHelper.OnPositionUpdate += OnScreenPointUpdate;
                }
            }
            else
            {
                InfraredDemo.infraredCameraHelper.OnPositionUpdate2 += OnScreenPointsUpdate;
            }
        }
        private IEnumerator SetOutBoundChecker()
        {
            yield return null;
            CrossHairOutBoundChecker1 outBoundChecker = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/CrossHairOutBoundChecker1")).GetComponent<CrossHairOutBoundChecker1>();
            // The checker reads outBoundIndex live through the delegate rather than a copied
            // value.
            outBoundChecker.FetchOutBoundIndex = () =>
            {
                return Singleton<GameMananger>.GetInstance().outBoundIndex;
            };
        }
        void OnDestroy()
        {
            if(Instance == this)
            {
                Instance = null;
            }

            if (Singleton<GameMananger>.GetInstance().CurrentGameType == GameTypeEnum.SinglePlayer)
            {
                if (AimHandler.ins.bRuning9Axis())
                {
                    CameraToLook.ins.onParseRotation -= OnRotationUpdate;
                }
                else
                {
                    InfraredDemo.infraredCameraHelper.OnPositionUpdate -= OnScreenPointUpdate;
                }
            }
            else
            {
                InfraredDemo.infraredCameraHelper.OnPositionUpdate2 -= OnScreenPointsUpdate;
            }
        }
        public void OnRotationUpdate(Quaternion rotation)
        {
            if (SB_EventSystem.ins.simulateMouseIsAwaked)
            {
                return;
            }
            Singleton<GameMananger>.GetInstance().OnRotationUpdate(rotation, PlayerTypeEnum.First);
        }
        public void OnScreenPointUpdate(Vector2 point, Vector2 cameraLocation)
        {
            if (SB_EventSystem.ins.simulateMouseIsAwaked)
            {
                return;
            }
            Singleton<GameMananger>.GetInstance().OnScreenPointUpdate(point, PlayerTypeEnum.First);
        }

        public void OnScreenPointsUpdate(Vector2[] points, Vector2[] cameraLocations)
        {
            // Either array being null drops the whole update.
            if (points == null ||cameraLocations == null)
            {
                return;
            }
            
            if (SB_EventSystem.ins.simulateMouseIsAwaked)
            {
                return;
            }
            
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 point = points[i];
                // Index 0 feeds the first player and every later index the second, so a third
                // point would also update the second player.
                PlayerTypeEnum playerTypeEnum = i == 0 ? PlayerTypeEnum.First : PlayerTypeEnum.Second;
                Singleton<GameMananger>.GetInstance()?.OnScreenPointUpdate( point, playerTypeEnum);
            }
        }

        public void OnShooting(float speed)
        {
            // Shots are ignored while Time.time is still 0.
            if (Time.time == 0)
            {
                return;
            }
           
            // Real time is used so the one-second limit ignores timeScale; after a shot at 5.2 s,
            // one at 5.9 s is dropped and one at 6.3 s goes through. As _lastShootTime starts at
            // 0, shots in the first second after startup are dropped too.
            if (Time.realtimeSinceStartup - _lastShootTime < 1)
            {
                return;
            }
            _lastShootTime = Time.realtimeSinceStartup;
            
            Singleton<GameMananger>.GetInstance().OnModuleShooting(speed, PlayerTypeEnum.First);

        }
        public void OnShooting2P(float speed)
        {
            if (Time.time == 0)
            {
                return;
            }
            
            // Same limit with its own timestamp, so the two players never block each other.
            if (Time.realtimeSinceStartup - _lastShootTime_2P < 1)
            {
                return;
            }
            _lastShootTime_2P = Time.realtimeSinceStartup;
            
            Singleton<GameMananger>.GetInstance().OnModuleShooting(speed, PlayerTypeEnum.Second);
        }

        public bool IsBluetoothModuleInited()
        {
            // True only when the BluetoothAim instance exists and reports ConnectSuccess.
            return BluetoothAim.ins && BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess;
        }
    }
}
