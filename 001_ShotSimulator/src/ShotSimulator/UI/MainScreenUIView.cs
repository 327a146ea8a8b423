/*
 * Main menu view with three buttons. Each one hides this view and opens another view by name: the
 * training task info, settings or ranking view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    public class MainScreenUIView : ProjectBase.UI.BaseUIView
    {
        public Button startTrainButton;
        public Button settingButton;
        public Button rankingButton;

        protected override void InitUIObjects()
        {
            base.InitUIObjects();
            startTrainButton.onClick.AddListener(OnStartTrainButtonClick);
            settingButton.onClick.AddListener(OnSettingButtonClick);
            rankingButton.onClick.AddListener(OnRankingButtonClick);
        }

        private void OnStartTrainButtonClick()
        {
            ProjectBase.UI.UIManager.GetInstance().HideUIView(this);
            ProjectBase.UI.UIManager.GetInstance().ShowUIView("TrainTaskInfoUIView");
        }
        private void OnSettingButtonClick()
        {
            ProjectBase.UI.UIManager.GetInstance().HideUIView(this);
            ProjectBase.UI.UIManager.GetInstance().ShowUIView("SettingUIView");
        }
        private void OnRankingButtonClick()
        {
            ProjectBase.UI.UIManager.GetInstance().HideUIView(this);
            ProjectBase.UI.UIManager.GetInstance().ShowUIView("RankingUIView");
        }
    }
}
