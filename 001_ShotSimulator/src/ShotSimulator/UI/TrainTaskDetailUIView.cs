/*
 * Detail panel for a single training task. It shows the task's localized name, description, image
 * and category label, and lets the user pick one of three difficulty levels. The BaseTrainInfo
 * arrives as the first view argument. Pressing start passes that info and the chosen difficulty to
 * TrainTaskLoader.PrepareTrain, and close hides the view.
 */
using UnityEngine;
using UnityEngine.Events;
using ProjectBase.UI;
using UnityEngine.Localization.Components;
using ShotSimulator.Train.Info;
using ShotSimulator.Train;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    public class TrainTaskDetailUIView : BaseUIView
    {
        [SerializeField]
        private Button startButton;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Toggle standardToggle;
        [SerializeField]
        private Toggle advanceToggle;
        [SerializeField]
        private Toggle professionalToggle;

        public LocalizeStringEvent TrainNameLocalize;
        public LocalizeStringEvent TrainDetailLocalize;
        public LocalizeStringEvent TrainTypeLocalize;

        public Image showImage;

        private BaseTrainInfo m_TrainInfo;

        private DifficultyType current_DifficultyType;

        protected override void InitUIObjects()
        {
            base.InitUIObjects();
            // Each toggle acts only when it is switched on, so the difficulty always matches the
            // toggle turned on most recently.
            standardToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnDifficultTypeChanged(DifficultyType.Standard);
            });
            advanceToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnDifficultTypeChanged(DifficultyType.Advance);
            });
            professionalToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnDifficultTypeChanged(DifficultyType.Professional);
            });
            startButton.onClick.AddListener(OnStartButtonClick);
            closeButton.onClick.AddListener(OnCloseButtonClick);

            // All three labels read from the same string table, so the entry keys set later must
            // exist in LanguagesTable.
            TrainNameLocalize.SetTable("LanguagesTable");
            TrainDetailLocalize.SetTable("LanguagesTable");
            TrainTypeLocalize.SetTable("LanguagesTable");
        }

        protected override void UpdateArguments(params object[] args)
        {
            base.UpdateArguments(args);
            // The first argument is expected to be a BaseTrainInfo. The cast gives null for any
            // other type, and UpdateViewCallBack would then fail when it reads detail.
            m_TrainInfo = args[0] as BaseTrainInfo;
        }

        protected override void UpdateViewCallBack()
        {
            base.UpdateViewCallBack();
            TrainNameLocalize.SetEntry(m_TrainInfo.detail.nameID);
            TrainDetailLocalize.SetEntry(m_TrainInfo.detail.detailID);
            showImage.sprite = m_TrainInfo.detail.showTexAssetPath;
            // Maps the train type to a localization key. A type without a case keeps whatever
            // entry the label showed before.
            switch (m_TrainInfo.trainType)
            {
                case TrainType.Accuracy:
                    TrainTypeLocalize.SetEntry("train_type_marksmanship");
                    break;
                case TrainType.Cognition:
                    TrainTypeLocalize.SetEntry("train_type_awareness");
                    break;
                case TrainType.Perceive:
                    TrainTypeLocalize.SetEntry("train_type_aculty");
                    break;
                case TrainType.Reaction:
                    TrainTypeLocalize.SetEntry("train_type_flicks");
                    break;
                case TrainType.Speed:
                    TrainTypeLocalize.SetEntry("train_type_reflexes");
                    break;
                case TrainType.Track:
                    TrainTypeLocalize.SetEntry("train_type_trace");
                    break;
            }
        }

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();
            // Turns start back on, since a previous press disabled it. Switching the standard
            // toggle on fires its listener when it was off, which returns the difficulty to
            // Standard each time the view is shown.
            startButton.interactable = true;
            standardToggle.isOn = true;
        }

        private void OnDifficultTypeChanged(DifficultyType type)
        {
            current_DifficultyType = type;
        }

        private void OnStartButtonClick()
        {
            // Disabling the button before preparing the train stops repeated presses from starting
            // it more than once while this view stays open.
            startButton.interactable = false;
            TrainTaskLoader.GetInstance().PrepareTrain(m_TrainInfo, current_DifficultyType);
        }

        private void OnCloseButtonClick()
        {
            UIManager.GetInstance().HideUIView(this);
        }
    }
}
