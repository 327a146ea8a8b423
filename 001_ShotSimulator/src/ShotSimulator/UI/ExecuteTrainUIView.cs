/*
 * Drives the in-training HUD. When shown, it registers handlers on the EventCenter, resets its
 * panels and texts, and runs a countdown coroutine that starts the task on the TrainTaskLoader
 * once the countdown ends. When hidden, it unregisters the same handlers. Events then update the
 * score, precision, bullet count, magazine and chamber tips, and shot progress, while Update
 * refreshes the remaining time for time-limited tasks. The pause, continue, replay and exit
 * buttons forward to the TrainTaskLoader. The train handle must be the first show argument,
 * because the view callbacks read it without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ProjectBase.Event;
using ShotSimulator.Event;
using ShotSimulator.Train;
using ShotSimulator.Train.Info;
using UnityEngine.Localization.Components;

namespace ShotSimulator.UI
{
    public class ExecuteTrainUIView : ProjectBase.UI.BaseUIView
    {
        public Sprite[] countdownTex;
        public Image countdownImage;
        public GameObject countDownPanel;

        public GameObject trainingPanel;
        public JumpingNumberTextComponent score_JumpNumComponent;
        public Text precisionText;
        public Text timeText;
        public Text bulletNumsText;

        public GameObject pausePanel;
        public Button pauseButton;
        public Button replayButton;
        public Button continueButton;
        public Button exitButton;

        /// <summary>
        /// Whichever magazine tip is showing (empty, reloading or reloaded). Each new tip hides the
        /// previous one through this field.
        /// </summary>
        private GameObject current_ReloadTipObj;
        public GameObject reloadedTipObj;
        public GameObject emptyMagazineTipText;
        public GameObject ChamberEmptyTipObj;
        public GameObject emptyMagazineTipObj;
        public GameObject reloadingTipObj;
        public LocalizeStringEvent ReloadedTipLocalize;

        private BaseTrainHandle m_TrainHandle;
        /// <summary>
        /// Bullet count at or below which the magazine number turns red.
        /// </summary>
        private int bulletLowNums;

        protected override void InitUIObjects()
        {
            base.InitUIObjects();
            pauseButton.onClick.AddListener(OnPauseButtonClick);
            replayButton.onClick.AddListener(OnReplayButtonClick);
            continueButton.onClick.AddListener(OnContinueButtonClick);
            exitButton.onClick.AddListener(OnExitButtonClick);
            // One argument slot; ShowReloadedTip fills it with the reload time for the localized
            // text.
            ReloadedTipLocalize.StringReference.Arguments = new object[1];
        }
        protected override void UpdateArguments(params object[] args)
        {
            base.UpdateArguments(args);
            m_TrainHandle = args[0] as BaseTrainHandle;
        }
        protected override void UpdateViewCallBack()
        {
            base.UpdateViewCallBack();
            // One fifth of the capacity, rounded down by integer division. A 30-round magazine
            // turns red at 6 or fewer rounds; a magazine with fewer than 5 rounds turns red only
            // at 0.
            bulletLowNums = m_TrainHandle.FirearmData.magazineCapacity / 5;
        }
        void Update()
        {
            if(m_TrainHandle != null && m_TrainHandle.IsRunning && !m_TrainHandle.IsPause && m_TrainHandle.TrainInfo.finishType == TrainTaskFinishType.Time)
            {
                // Remaining time is cut to whole seconds before formatting.
                timeText.text = SecondToFormattedTime((int)m_TrainHandle.m_TaskTimer.remainingTime);
            }
        }
        string SecondToFormattedTime(int seconds)
        {
            // Shows minutes and seconds, so 75 becomes "01:15". The mm field holds only the
            // minutes part, so 3725 seconds shows as "02:05".
            return System.TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
        }

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();
            EventCenter.GetInstance().RegisterEvent("OnTrainResultMetricsDataUpdated", OnTrainResultMetricsDataUpdated, 999999);
            EventCenter.GetInstance().RegisterEvent("OnBulletNumsChanged", OnBulletNumsChanged);
            EventCenter.GetInstance().RegisterEvent("OnMagazineStateChanged", OnMagazineStateChanged);
            EventCenter.GetInstance().RegisterEvent("OnShootWitchEmptyBullets", OnShootWitchEmptyBullets);
            EventCenter.GetInstance().RegisterEvent("OnShootWitchChamberEmpty", OnShootWitchChamberEmpty);
            EventCenter.GetInstance().RegisterEvent("OnExecutingTrainDataUpdated", OnExecutingTrainDataUpdated);
            EventCenter.GetInstance().RegisterEvent("OnChamberStateUpdated", OnChamberStateUpdated);
        
            replayButton.interactable = true;
            continueButton.interactable = true;
            exitButton.interactable = true;
            pauseButton.interactable = true;
            // Starts on the last sprite, which is the first one StartCountdown shows.
            countdownImage.sprite = countdownTex[countdownTex.Length - 1];
            countDownPanel.SetActive(true);
            trainingPanel.SetActive(true);
            pausePanel.SetActive(false);
            emptyMagazineTipText.SetActive(false);
            ChamberEmptyTipObj.SetActive(false);
            // Hides a tip left over from an earlier showing of this view.
            if(current_ReloadTipObj != null)
            {
                current_ReloadTipObj.SetActive(false);
            }

            score_JumpNumComponent.Init();
            precisionText.text = "N / A";
            switch (m_TrainHandle.TrainInfo.finishType)
            {
                case TrainTaskFinishType.Time:
                    timeText.text = SecondToFormattedTime(m_TrainHandle.TrainInfo.duration);
                    break;
                case TrainTaskFinishType.Number:
                    // Number-limited tasks start at "max / max" until the first progress event
                    // replaces it with the current count.
                    timeText.text = $"{m_TrainHandle.TrainInfo.maxNumber} / {m_TrainHandle.TrainInfo.maxNumber}";
                    break;
                default:
                    timeText.text = "- / -";
                    break;
            }
            // Shows "- / -" until the first bullet event arrives, or an infinity sign when the
            // task uses no bullets.
            if(m_TrainHandle.TrainInfo.m_TrainFirearmConfig.isNeedConsumeBullet)
            {
                bulletNumsText.text = "- / -";
            }
            else
            {
                bulletNumsText.text = "∞";
            }

            StartCoroutine(StartCountdown());
        }

        protected override void OnHideCallBack()
        {
            base.OnHideCallBack();
            EventCenter.GetInstance().UnregisterEvent("OnTrainResultMetricsDataUpdated", OnTrainResultMetricsDataUpdated);
            EventCenter.GetInstance().UnregisterEvent("OnBulletNumsChanged", OnBulletNumsChanged);
            EventCenter.GetInstance().UnregisterEvent("OnMagazineStateChanged", OnMagazineStateChanged);
            EventCenter.GetInstance().UnregisterEvent("OnShootWitchEmptyBullets", OnShootWitchEmptyBullets);
            EventCenter.GetInstance().UnregisterEvent("OnShootWitchChamberEmpty", OnShootWitchChamberEmpty);
            EventCenter.GetInstance().UnregisterEvent("OnExecutingTrainDataUpdated", OnExecutingTrainDataUpdated);
            EventCenter.GetInstance().UnregisterEvent("OnChamberStateUpdated", OnChamberStateUpdated);
        }

        private IEnumerator StartCountdown()
        {
            // Steps from the last sprite index down to 0, one per second. With three sprites, the
            // task starts about three seconds after the view is shown.
            for (int i = countdownTex.Length - 1; i >= 0; i--)
            {
                countdownImage.sprite = countdownTex[i];
                countdownImage.SetNativeSize();
                yield return new WaitForSeconds(1);
            }
            countDownPanel.SetActive(false);
            TrainTaskLoader.GetInstance().StartTrainTask();
        }

        private void OnTrainResultMetricsDataUpdated(BaseEventData eventData)
        {
            if (eventData is TrainResultEventData data)
            {
                switch (data.type)
                {
                    case MetricsType.Score:
                        OnScoreUpdated(data.value);
                        break;
                    case MetricsType.Precision:
                        OnPrecisionUpdated(data.value);
                        break;
                }
            }
        }
        private void OnScoreUpdated(double value)
        {
            // The score is truncated to an integer before it is animated.
            score_JumpNumComponent.SetNum((int)value);
        }
        private void OnPrecisionUpdated(double value)
        {
            // "P0" multiplies by 100 and rounds to a whole percent: 0.876 shows as 88 percent,
            // with the sign placed by the current culture.
            precisionText.text = value.ToString("P0");
        }
        private void OnBulletNumsChanged(BaseEventData eventData)
        {
            if (eventData is BulletNumsEventData data)
            {
                // Red when the magazine count is at or below bulletLowNums. For a 30-round
                // magazine, 6 shows red and 7 shows white.
                string color = data.magazineBulletNums <= bulletLowNums ? "red" : "white";
                bulletNumsText.text = $"<color={color}>{data.magazineBulletNums}</color> / {data.magazineCapacity}";

                if (current_ReloadTipObj != null)
                {
                    current_ReloadTipObj.gameObject.SetActive(false);
                }
                // Every bullet change hides the current tip; only an empty magazine shows a new
                // one.
                if (data.magazineBulletNums == 0)
                {
                    current_ReloadTipObj = emptyMagazineTipObj;
                    current_ReloadTipObj.SetActive(true);
                }
            }
        }
        private void OnChamberStateUpdated(BaseEventData eventData)
        {
            if (eventData is ChamberStateEventData data)
            {
                // This handler only clears the chamber-empty tip. OnShootWitchChamberEmpty is what
                // shows it.
                if(data.IsChambered)
                {
                    ChamberEmptyTipObj.SetActive(false);
                }
            }
        }
        private void OnMagazineStateChanged(BaseEventData eventData)
        {
            if (eventData is MagazineStateEventData data)
            {
                if (current_ReloadTipObj != null)
                {
                    current_ReloadTipObj.gameObject.SetActive(false);
                }

                // Any other magazine state just leaves the previous tip hidden.
                switch (data.state)
                {
                    case MagazineState.Separation:
                        current_ReloadTipObj = reloadingTipObj;
                        current_ReloadTipObj.SetActive(true);
                        break;
                    case MagazineState.ReLoad:
                        StartCoroutine(ShowReloadedTip(data.reloadedTime));
                        break;
                }
            }
        }
        /// <summary>
        /// Hides the empty-magazine text and shows the reload time to one decimal (2.34 becomes
        /// "2.3") for three seconds.
        /// </summary>
        IEnumerator ShowReloadedTip(float reloadTime)
        {
            emptyMagazineTipText.SetActive(false);
            ReloadedTipLocalize.StringReference.Arguments[0] = reloadTime.ToString("F1");
            ReloadedTipLocalize.StringReference.RefreshString();
            current_ReloadTipObj = reloadedTipObj;
            current_ReloadTipObj.SetActive(true);
            yield return new WaitForSeconds(3);
            // After the wait, this hides whatever current_ReloadTipObj refers to at that moment.
            current_ReloadTipObj.SetActive(false);
        }
        private void OnShootWitchEmptyBullets(BaseEventData eventData)
        {
            emptyMagazineTipText.SetActive(true);
        }
        private void OnShootWitchChamberEmpty(BaseEventData eventData)
        {
            ChamberEmptyTipObj.SetActive(true);
        }
        private void OnExecutingTrainDataUpdated(BaseEventData eventData)
        {
            if(eventData is ExecutingTrainEventData data)
            {
                // For other finish types this event is ignored; Update handles the remaining time.
                if(m_TrainHandle.TrainInfo.finishType == TrainTaskFinishType.Number)
                {
                    timeText.text = $"{data.currentNumber} / {data.maxNumber}";
                }
            }
        }

        private void OnPauseButtonClick()
        {
            // Pause and continue switch each other's interactable state, so only one of them can
            // be pressed at a time.
            pauseButton.interactable = false;
            continueButton.interactable = true;
            TrainTaskLoader.GetInstance().SetContinueOrPauseTrain(true);
            pausePanel.SetActive(true);
        }
        private void OnReplayButtonClick()
        {
            // Stays disabled until OnShowCallBack runs again, so a second click cannot trigger
            // another restart.
            replayButton.interactable = false;
            TrainTaskLoader.GetInstance().ReStartTrain();
        }
        private void OnContinueButtonClick()
        {
            pauseButton.interactable = true;
            continueButton.interactable = false;
            TrainTaskLoader.GetInstance().SetContinueOrPauseTrain(false);
            pausePanel.SetActive(false);
        }
        private void OnExitButtonClick()
        {
            exitButton.interactable = false;
            TrainTaskLoader.GetInstance().FinishTrain();
        }
    }
}
