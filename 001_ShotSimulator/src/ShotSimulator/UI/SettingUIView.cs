/*
 * Runs the settings screen: four tab toggles show or hide their panels, and sliders and toggles
 * forward changes to the sound, screen effect and virtual mouse singletons. Listeners are wired
 * once at initialization. Every show reloads the sound and graphics controls from the managers
 * without firing those listeners, so loading values does not write them back. Brightness and
 * saturation sliders work on a scale 25 times the manager's value, multiplying on load and
 * dividing on change.
 */
using Newtonsoft.Json;
using ProjectBase.UI;
using ShotSimulator.Screen;
using ShotSimulator.Tool;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    /// <summary>
    /// 设置界面
    /// </summary>
    public class SettingUIView : BaseUIView
    {
        public Toggle generalToggle;
        public Toggle modeToggle;
        public Transform generalPanel;
        public Transform modePanel;

        public Button backButton;
        #region Mode 模式设置
        public Toggle tacticalModeToggle;
        #endregion

        #region Sound Setting 声音设置
        public Toggle soundToggle;
        public Transform soundPanel;

        public Toggle bgmToggle;
        public Slider bgmSlider;
        public Toggle soundEffectToggle;
        public Slider soundEffectSlider;
        #endregion

        #region Screen Setting 屏幕设置
        public Toggle graphicsToggle;
        public Transform graphicsPanel;

        public Text brightnessText;
        public Slider brightnessSlider;
        public Text saturationText;
        public Slider saturationSlider;
        /// <summary>
        /// A toggle's position in this list is the color index sent to and read from the screen
        /// effect manager.
        /// </summary>
        public List<Toggle> targetToggles = new List<Toggle>();
        #endregion

        protected override void InitUIObjects()
        {
            base.InitUIObjects();

            #region 初始化页面切换按钮
            // Each tab toggle only sets its own panel's active state to its isOn value; this code
            // never turns the other panels off.
            generalToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(generalPanel, isOn);
            });

            modeToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(modePanel, isOn);
            });

            soundToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(soundPanel, isOn);
            });

            graphicsToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(graphicsPanel, isOn);
            });
            #endregion

            #region 初始化按钮事件
            bgmSlider.onValueChanged.AddListener(OnBGMSliderValueChanged);
            soundEffectSlider.onValueChanged.AddListener(OnSoundEffectSliderValueChanged);
            brightnessSlider.onValueChanged.AddListener(OnBrightnessSliderValueChanged);
            saturationSlider.onValueChanged.AddListener(OnSaturationSliderValueChanged);
            tacticalModeToggle.onValueChanged.AddListener(OnTacticalModeToggleValueChanged);

            for (int i = 0; i < targetToggles.Count; i++)
            {
                // Per-iteration copy so each listener reports its own index.
                int _index = i;
                targetToggles[i].onValueChanged.AddListener((isOn) =>
                {
                    // Only the toggle turning on reports its index; the off event of the
                    // previously selected toggle is ignored.
                    if (isOn)
                    {
                        OnTargetToggles(_index);
                    }
                });
            }

            backButton.onClick.AddListener(OnBackButtonClick);
            #endregion

            // Set after the listeners are registered so the general tab's listener runs and
            // activates its panel; if the toggle is already on, no change event fires.
            generalToggle.isOn = true;
        }

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();

            InitSoundPanel();

            InitGraphicsPanel();
        }

        void OnPanelToggleChanged(Transform panel, bool view)
        {
            panel.gameObject.SetActive(view);
        }

        void OnBackButtonClick()
        {
            MonoSingleton<UIManager>.GetInstance().HideUIView(this);
            MonoSingleton<UIManager>.GetInstance().ShowUIView("MainScreenUIView");
        }

        #region Mode Setting 模式设置行为
        void OnTacticalModeToggleValueChanged(bool isOn)
        {
            // Tactical mode is stored on the virtual mouse; the settlement screen reads it back to
            // choose the leaderboard mode.
            MonoSingleton<VirtualMouse>.GetInstance().TacticalMode = isOn;
        }
        #endregion

        #region Sound Setting 声音设置行为
        void InitSoundPanel()
        {
            // SetValueWithoutNotify keeps OnBGMSliderValueChanged from running, so loading the
            // stored volume does not call SetBGMVolume again.
            bgmSlider.SetValueWithoutNotify(MonoSingleton<SoundManager>.GetInstance().GetBGMVolum());
            // The toggle mirrors whether the volume is non-zero: 0 turns it off and any other
            // value turns it on.
            bgmToggle.SetIsOnWithoutNotify(MonoSingleton<SoundManager>.GetInstance().GetBGMVolum() == 0 ? false : true);

            soundEffectSlider.SetValueWithoutNotify(MonoSingleton<SoundManager>.GetInstance().GetSoundEffectsVolume());
            soundEffectToggle.SetIsOnWithoutNotify(MonoSingleton<SoundManager>.GetInstance().GetSoundEffectsVolume() == 0 ? false : true);
        }

        void OnBGMSliderValueChanged(float value)
        {
            MonoSingleton<SoundManager>.GetInstance().SetBGMVolume(value);
            // Unlike the load path, this assignment fires the toggle's own change event.
            bgmToggle.isOn = value == 0 ? false : true;
        }

        void OnSoundEffectSliderValueChanged(float value)
        {
            MonoSingleton<SoundManager>.GetInstance().SetSoundEffectsVolume(value);
            soundEffectToggle.isOn = value == 0 ? false : true;
        }
        #endregion

        #region Graphics setting 图像设置行为

        void InitGraphicsPanel()
        {
            // The manager value is scaled by 25 for the slider, so a stored brightness of 1.2
            // shows as 30.
            brightnessSlider.SetValueWithoutNotify(MonoSingleton<ScreenEffectManager>.GetInstance().GetBrightness() * 25);
            // The text is taken from the slider after assignment, so it shows the value as the
            // slider clamped it.
            brightnessText.text = brightnessSlider.value.ToString();

            saturationSlider.SetValueWithoutNotify(MonoSingleton<ScreenEffectManager>.GetInstance().GetSaturation() * 25);
            saturationText.text = saturationSlider.value.ToString();

            // The stored index selects a toggle directly, so it must lie within targetToggles;
            // only that toggle is set on, without notifying.
            targetToggles[MonoSingleton<ScreenEffectManager>.GetInstance().GetTargetColorIndex()].SetIsOnWithoutNotify(true);
        }

        void OnBrightnessSliderValueChanged(float value)
        {
            // Inverse of the load scaling: a slider value of 50 sets brightness to 2.
            MonoSingleton<ScreenEffectManager>.GetInstance().SetBrightness(value / 25);
            brightnessText.text = value.ToString();
        }

        void OnSaturationSliderValueChanged(float value)
        {
            MonoSingleton<ScreenEffectManager>.GetInstance().SetSaturation(value / 25);
            saturationText.text = value.ToString();
        }

        void OnTargetToggles(int index)
        {
            MonoSingleton<ScreenEffectManager>.GetInstance().SetTargetColorIndex(index);
        }
        #endregion
    }
}
