/*
 * Controls a crosshair Image whose visibility comes from three flags and whose position can follow
 * a module's rotation. Start reads the user setting, listens for the simulated-mouse event and
 * spawns an out-of-bound checker. Update then shows the image only when it is open and onlyShow is
 * set, or whenever AutoResetView.ins exists. UpdatePositionByModuleRotation maps yaw and pitch
 * within fixed angular ranges onto screen pixels, and Shoot plays a sound and a short scale pulse.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DuckHunter
{
    public class CrossHair : MonoBehaviour
    {
        public static CrossHair Instance;
        private bool open;               //准心开关
        private bool onlyShow = true;    //只显示
        private bool visiable;           //准心显示
        private Image image;

        private Vector2 mapPosition;
        private float rotateRangeV;
        private float rotateRangeH;

        private Sequence _shootSequence;
        
        void Start()
        {
            Instance = this;
            
            InitRotateRangeVH();  //拿到准心垂直旋转角度和水平旋转角度
            image = transform.Find("Image").GetComponent<Image>();
            
            SetOpen(UserSettings.ins.openCrossHair);
            // visiable is synced with the image here so that SetVisiable's early return compares
            // against the real enabled state.
            visiable = open;
            image.enabled = open;
            
            UpdateHideShow(SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked);
            GlobalEventCenter.ins.onSimulateMouseAwakeChanged += UpdateHideShow;
            
            var gameObject = (GameObject)Instantiate(Resources.Load("Prefabs/CrossHairOutBoundChecker1"));
            var checkerHandler = gameObject.GetComponent<CrossHairOutBoundChecker1>();
            checkerHandler.crossHair = transform as RectTransform;
            
            // Runs after UpdateHideShow, so when these objects exist their crosshair value
            // overrides the mouse-based onlyShow.
            if (AimHandler.ins && !AimHandler.ins.bRuning9Axis() && InfraredDemo._ins)
            {
                SetOnlyShow(InfraredDemo._ins.getCrosshairValue() == 1);
            }
        }

        private void Update()
        {
            // While AutoResetView.ins exists the crosshair is shown even if it is closed.
            if (AutoResetView.ins != null)
            {
                SetVisiable(true);
                return;
            }
            
            if (open)
            {
                SetVisiable(onlyShow);
            }
            else
            {
                SetVisiable(false);
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            GlobalEventCenter.ins.onSimulateMouseAwakeChanged -= UpdateHideShow;
        }

        #region functions

        private void UpdateHideShow(bool mouseAwaked)
        {
            SetOnlyShow(!mouseAwaked);
        }

        private void SetVisiable(bool value)
        {
            if (visiable == value)
            {
                return;
            }

            visiable = value;
            image.enabled = visiable;
        }
        
        public void SetOpen(bool open)
        {
            this.open = open;
            if (!this.open)
            {
                SetVisiable(false);
            }
        }

        public bool GetOpen()
        {
            return open;
        }

        public void SetOnlyShow(bool onlyShow)
        {
            this.onlyShow = onlyShow;
        }
        public bool GetOnlyShow()
        {
            return onlyShow;
        }
        
        /// <summary>
        /// Worked example on 1920x1080: tan(12.5°) ≈ 0.2217 gives distance ≈ 540 / 0.2217 ≈ 2436
        /// px, then atan(960 / 2436) ≈ 21.5°, so rotateRangeH ≈ 43°.
        /// </summary>
        private void InitRotateRangeVH()
        {
            //准心垂直旋转角度
            rotateRangeV = 25;
            
            //准心底边到模块的距离 = 屏幕高的一半 / (瞄具插上模块对准屏幕中心的垂直视角度数的一半 将角度转化为弧度才能用Tan函数【Tan函数只接收弧度（Radian）参数，不支持直接传入角度（Degree）】)
            float distance = Screen.height * 0.5f / Mathf.Tan(rotateRangeV * 0.5f / 180 * Mathf.PI);
            
            //准心水平旋转角度 = 反正切（屏幕宽的一半 / 距离） x 弧度转角度 x 2
            float temAngle = Mathf.Atan((Screen.width * 0.5f) / distance) / Mathf.PI * 180;
            rotateRangeH = temAngle * 2;
        }
        
        public void UpdatePositionByModuleRotation(Quaternion rotation)
        {
            Vector3 euler = rotation.eulerAngles;
            // Euler angles come in as 0..360, so values above 180 are shifted to negative before
            // clamping to half the range on either side of zero.
            euler.x = Mathf.Clamp(euler.x > 180 ? euler.x - 360 : euler.x, -rotateRangeV / 2, rotateRangeV / 2);
            euler.y = Mathf.Clamp(euler.y > 180 ? euler.y - 360 : euler.y, -rotateRangeH / 2, rotateRangeH / 2);

            // With rotateRangeH ≈ 43 on a 1920 px screen, yaw 0 lands at 960 and yaw 10.75 at
            // (10.75 + 21.5) / 43 × 1920 = 1440.
            mapPosition.x = (euler.y + rotateRangeH / 2) / rotateRangeH * Screen.width;
            // Pitch is inverted: a positive x angle moves the point down, and +12.5° lands at y =
            // 0.
            mapPosition.y = (rotateRangeV / 2 - euler.x) / rotateRangeV * Screen.height;

            transform.position = mapPosition;
        }
        
        public void Shoot()
        {
            if (GlobalData.MyDeviceMode == DeviceMode.Gun)
            {
                // Passing null plays the shot without a positional source.
                AudioManager.Instance.PlayGunShoot(null);    
            }
            else
            {
                AudioManager.Instance.PlayShoot(null);
            }
            
            _PlayShootAnimation();
        }

        void _PlayShootAnimation()
        {
            // Killing the running sequence lets rapid shots restart the pulse: shrink to 0.8 over
            // 0.15 s, then back to full scale over 0.15 s.
            if (_shootSequence != null)
            {
                _shootSequence.Kill();
                _shootSequence = null;
            }
            _shootSequence = DOTween.Sequence();
            _shootSequence.Append(transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.15f));
            _shootSequence.Append(transform.DOScale(Vector3.one, 0.15f));
        }
        
        #endregion
    }
}
