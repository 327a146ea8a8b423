/*
 * Runs the in-game toolbar and controls the alpha of the Image on the shooting-event object. Start
 * wires the quit, reload, crosshair and calibration buttons, applies the saved open flag and
 * subscribes to the simulated-mouse event. Each Update then works out visibility from open,
 * onlyShow and whether an AutoResetView exists. SetVisiable changes the alpha only when that
 * result differs from the last one. Quitting uploads the score, and the Home scene loads once the
 * result view finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

namespace HyperspaceGame
{
    public class UIManager : MonoBehaviour
    {
        public static int mHyperspaceScore { get; set; }

        /// <summary>
        /// Static handle to the live instance; Awake claims it only when it is empty, and OnDestroy
        /// clears it only when this instance holds it.
        /// </summary>
        public static UIManager _ins;

        [SerializeField]
        private Button _btnQuit;
        [SerializeField]
        private Button _btnReload;
        [SerializeField]
        private Button _btnCrosshair;
        [SerializeField]
        private Button _btnCalibrationOffset;
        private bool open = false;

        [SerializeField]
        private Material outlight;

        private bool visiable = false, onlyShow = true;

        private Image image;

        private void Awake()
        {
            if (_ins != null && _ins != this) return;

            _ins = this;

            if (ShootCheck.ins) ShootCheck.ins.bluetoothDeviceStatus = BelraLio.BluetoothDeviceStatus.Connected;
        }

        private void OnDestroy()
        {
            if (_ins == this) _ins = null;
            // Removes the handler added in Start, so the global event center stops calling this
            // object after it is destroyed.
            GlobalEventCenter.ins.onSimulateMouseAwakeChanged -= UpdateHideShow;
        }

        // Start is called before the first frame update
        void Start()
        {
            SimulateMouseController.ins?.RemoveOpenLocker("NotGame");

            image = GeneratingTarget.gm.shootingEvent.GetComponent<Image>();

            if (CommonConfig.StandaloneModeOrPlatformB)
            {
                _btnCrosshair.gameObject.SetActive(false);
                _btnCalibrationOffset.gameObject.SetActive(false);
            }
            else
            {
                // With no InfraredDemo present, the crosshair button starts highlighted.
                bool state = InfraredDemo._ins ? InfraredDemo._ins.bInitCrosshairShow() : true;

                Image crossHairImage = _btnCrosshair.GetComponentInChildren<Image>();
                crossHairImage.material = state ? outlight : null;
                _btnCrosshair.onClick.AddListener(() =>
                {
                    AudioMgr.ins.PlayBtn();
                    // Each click flips onlyShow and stores the new value through InfraredDemo when
                    // one exists. It then sets the outline material for shown and clears it for
                    // hidden.
                    bool state = !GetOnlyShow();
                    SetOnlyShow(state);
                    if (InfraredDemo._ins) InfraredDemo._ins.setCrosshairValue(state);
                    if (state)
                    {
                        crossHairImage.material = outlight;
                    }
                    else
                    {
                        crossHairImage.material = null;
                    }
                });

                _btnCalibrationOffset.onClick.AddListener(() =>
                {
                    AudioMgr.ins.PlayBtn();
                    AutoResetView.DoIdentity();
                });
            }

            _btnQuit.onClick.AddListener(OnShutDown);
            _btnReload.onClick.AddListener(Reload);

            SetOpen(UserSettings.ins.openCrossHair);
            // SetVisiable returns early when the value is unchanged, so the alpha is set directly
            // here to match the starting open state.
            visiable = open;
            OnValueChanged(visiable);

            // The current mouse state is applied once before subscribing; later changes then
            // arrive through the event.
            UpdateHideShow(SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked);
            GlobalEventCenter.ins.onSimulateMouseAwakeChanged += UpdateHideShow;

            // This runs after the mouse-based call above, so when these conditions hold, the
            // stored crosshair value (1 means shown) overrides it.
            if (AimHandler.ins && !AimHandler.ins.bRuning9Axis() && InfraredDemo._ins)
            {
                SetOnlyShow(InfraredDemo._ins.getCrosshairValue() == 1);
            }
        }

        private void UpdateHideShow(bool mouseAwaked)
        {
            SetOnlyShow(!mouseAwaked);
        }

        public void ShowQuit()
        {
            _btnQuit.gameObject.SetActive(true);
        }

        void OnShutDown()
        {
            // The score is uploaded before the result view opens; the Home scene loads only from
            // the view's callback.
            GeneratingTarget.gm.onUploadScore();
            GeneratingTarget.gm.userGameAnalyse1.showResultView(() =>
            {
                SceneManager.LoadScene("Home", LoadSceneMode.Single);
            });
        }

        public void Reload()
        {
            GeneratingTarget.gm.OnSeparation();
            GeneratingTarget.gm.OnLoading();
        }

        public bool GetArrowBtnState()
        {
            if (open)
            {
                return true;
            }
            else
                return false;
        }


        private void Update()
        {
            // While an AutoResetView instance exists, the image is forced visible; otherwise it
            // shows only when open and onlyShow are both true.
            if (AutoResetView.ins != null)
            {
                SetVisiable(true);
            }
            else
            {
                if (open)
                {
                    SetVisiable(onlyShow);
                }
                else
                {
                    SetVisiable(false);
                }
            }
        }

        private void SetVisiable(bool value)
        {
            if (visiable == value) return;
            visiable = value;
            OnValueChanged(visiable);
        }

        private void OnValueChanged(bool isOn)
        {
            // Only alpha changes, set to 1 when shown and 0 when hidden; the color channels keep
            // their values.
            Color temp = image.color;
            if (isOn)
            {
                temp.a = 1f;
                image.color = temp;

            }
            else
            {
                temp.a = 0f;
                image.color = temp;
            }
        }

        public void SetOpen(bool open)
        {
            this.open = open;
            // Closing hides the image at once; opening waits for the next Update to decide
            // visibility from onlyShow.
            if (!this.open) SetVisiable(false);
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
    }
}
