/*
 * Bootstraps the shooting simulator scene. Awake initializes the sound, screen-effect, virtual
 * mouse, UI and user managers in that order, then subscribes to shot and Bluetooth device events.
 * Start releases the "NotGame" lock on the simulated mouse and opens the cursor and training task
 * views. Each shot from ShootCheck passes through MainShoot, which forwards it to the virtual
 * mouse and the train task loader; shots are throttled for every firearm except the M416.
 * Bluetooth device info sets CurrentFirearmDevice, and that field decides whether the throttle
 * applies. OnDestroy removes the same handlers that InitExternalCallback added.
 */
using VelnoVel;
using ProjectBase.UI;
using Screen = ShotSimulator.Screen;
using BelraLio;
using UnityEngine;

namespace ShotSimulator
{
    public class Main : MonoSingleton<Main>
    {
        void Awake()
        {
            MonoSingleton<SoundManager>.GetInstance().InitManager();
            MonoSingleton<Screen.ScreenEffectManager>.GetInstance().InitManager();
            MonoSingleton<VirtualMouse>.GetInstance().InitManager();
            MonoSingleton<UIManager>.GetInstance().InitManager();
            MonoSingleton<User.UserManager>.GetInstance().InitManager();

            // Hooked only after the managers above are initialized, because the Bluetooth handler
            // fetches the TrainTaskLoader instance at the moment it subscribes.
            InitExternalCallback();
        }
        void Start()
        {
            SimulateMouseController.ins?.RemoveOpenLocker("NotGame");
            MonoSingleton<UIManager>.GetInstance().ShowUIView("CursorUIView", CursorType.UICursor);
            MonoSingleton<UIManager>.GetInstance().ShowUIView("TrainTaskInfoUIView");
        }

        void Update()
        {

        }
        void OnDestroy()
        {
            ResetExternalCallback();
        }

        void InitExternalCallback()
        {
            if(ShootCheck.ins)
            {
                ShootCheck.ins.OnGameShoot += MainShoot;
            }
            if(BluetoothAim.ins)
            {
                BluetoothAim.ins.OnBleDeviceState += MonoSingleton<Train.TrainTaskLoader>.GetInstance().ChangedMagazineStatus;
                BluetoothAim.ins.OnDeviceAndSystemInfoEvent += OnDeviceAndSystemInfoEvent;
                // Device info is requested only after the handler is attached, so the reply
                // reaches OnDeviceAndSystemInfoEvent and can set CurrentFirearmDevice.
                BluetoothAim.ins.GetDeviceAndSystemInfoEvent();
            }
        }
        /// <summary>
        /// Real time of the last shot that was let through, used only for the non-M416 throttle.
        /// </summary>
        float _lastShootTime = 0;
        void MainShoot(float speed)
        {
            // M416 shots skip the lock, so every shot the rifle reports is forwarded.
            if(CurrentFirearmDevice == FirearmDeviceType.M416)
            {
                MonoSingleton<VirtualMouse>.GetInstance().OnShooting(speed); 
                MonoSingleton<Train.TrainTaskLoader>.GetInstance().Shoot(speed);
                return;
            }
            // Minimum gap between accepted shots: 0.2 s in Gun mode and 0.5 s otherwise. In Gun
            // mode, a shot at 10.0 s is accepted, one at 10.15 s is dropped (0.15 < 0.2), and one
            // at 10.25 s is accepted.
            float lockTime = GlobalData.MyDeviceMode == DeviceMode.Gun ? 0.2f : 0.5f;
            if(Time.realtimeSinceStartup - _lastShootTime < lockTime)
            {
                return;
            }
            // Only accepted shots update the timestamp, so dropped shots do not lengthen the lock.
            _lastShootTime = Time.realtimeSinceStartup;
            MonoSingleton<VirtualMouse>.GetInstance().OnShooting(speed); 
            MonoSingleton<Train.TrainTaskLoader>.GetInstance().Shoot(speed);
        }
        private void LoginCallBack(LoginResult result)
        {
    
        }
        void ResetExternalCallback()
        {
            if (ShootCheck.ins)
            {
                ShootCheck.ins.OnGameShoot -= MainShoot;
            }
            if (BluetoothAim.ins)
            {
                // Removing this delegate works only if GetInstance returns the same
                // TrainTaskLoader that was subscribed in InitExternalCallback.
                BluetoothAim.ins.OnBleDeviceState -= MonoSingleton<Train.TrainTaskLoader>.GetInstance().ChangedMagazineStatus;
                BluetoothAim.ins.OnDeviceAndSystemInfoEvent -= OnDeviceAndSystemInfoEvent;
            }
        }

        public void ResetAim()
        {
            InfraredDemo._ins.SetAdjustPointsOffset(PlayerType.FirstPlayer);
        }

        /// <summary>
        /// Stays M9 until device info arrives. Bluetooth types that the switch below does not list
        /// leave it unchanged.
        /// </summary>
        public FirearmDeviceType CurrentFirearmDevice = FirearmDeviceType.M9;

        public void OnDeviceAndSystemInfoEvent(ConnectPlatform connectPlatform, BluetoothDeviceType bleDeviceType)
        {
            Debug.Log("[Main]OnDeviceAndSystemInfoEvent：" + connectPlatform.ToString() + ",bleDeviceType：" + bleDeviceType.ToString());

            // The G19 is treated as the M9 firearm type.
            switch (bleDeviceType)
            {
                case BluetoothDeviceType.PistolM9:
                case BluetoothDeviceType.G19:
                    CurrentFirearmDevice = FirearmDeviceType.M9;
                    break;
                case BluetoothDeviceType.PistolM17:
                    CurrentFirearmDevice = FirearmDeviceType.M17;
                    break;
                case BluetoothDeviceType.RifleM416:
                    CurrentFirearmDevice = FirearmDeviceType.M416;
                    break;
            }
        }
    }
}
