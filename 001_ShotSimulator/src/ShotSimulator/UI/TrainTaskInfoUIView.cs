/*
 * Main task browser. Category toggles rebuild the list of task items from
 * TrainTaskLoader.TrainInfos. Two tab toggles show or hide the task panel and the settings panel.
 * The settings controls choose the target colour and tactical mode through ScreenEffectManager and
 * VirtualMouse. Buttons go back to the Home scene or switch to the ranking view.
 */
using System.Collections.Generic;
using ProjectBase.UI;
using ShotSimulator.Screen;
using ShotSimulator.Train;
using ShotSimulator.Train.Info;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    public class TrainTaskInfoUIView : BaseUIView
    {
        public Toggle trainTaskToggle;
        public Toggle settingToggle;
        public Button rankingButton;
        [SerializeField] private Toggle accuracyToggle;
        [SerializeField] private Toggle cognitionToggle;
        [SerializeField] private Toggle reactionToggle;
        [SerializeField] private Toggle perceiveToggle;
        [SerializeField] private Toggle speedToggle;
        [SerializeField] private Toggle trackToggle;
        [SerializeField] private Transform m_TrainTaskItemConetnt;
        [SerializeField] private Button backButton;
        public Toggle tacticalModeToggle;
        public Transform trainTaskPanel;
        public Transform settingPanel;
        private List<TrainTaskItem> m_TrainTaskItems = new List<TrainTaskItem>();
        public List<Toggle> targetToggles = new List<Toggle>();

        protected override void InitUIObjects()
        {
            base.InitUIObjects();
            backButton.onClick.AddListener(OnBackButtonClick);
            // Each tab toggle drives its own panel's active state. Turning a toggle off hides its
            // panel.
            trainTaskToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(trainTaskPanel,isOn);
            });
            settingToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(settingPanel,isOn);
            });
            accuracyToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnTrainTypeChanged(TrainType.Accuracy);
            });
            cognitionToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnTrainTypeChanged(TrainType.Cognition);
            });
            reactionToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnTrainTypeChanged(TrainType.Reaction);
            });
            perceiveToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnTrainTypeChanged(TrainType.Perceive);
            });
            speedToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnTrainTypeChanged(TrainType.Speed);
            });
            trackToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn) OnTrainTypeChanged(TrainType.Track);
            });
            // Set after the category listeners are added, so that switching the toggle on builds
            // the first list of Accuracy tasks.
            accuracyToggle.isOn = true;
            
            tacticalModeToggle.onValueChanged.AddListener(OnTacticalModeToggleValueChanged);

            for (int i = 0; i < targetToggles.Count; i++)
            {
                // Copies the loop variable so that each lambda captures its own toggle index
                // rather than a shared one.
                int index = i;
                targetToggles[index].onValueChanged.AddListener((isOn) =>
                {
                    if (isOn) OnTargetToggles(index);
                });
            }
            rankingButton.onClick.AddListener(OnRankingButtonClick);
        }

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();
            trainTaskToggle.isOn = true;
            // SetIsOnWithoutNotify shows the saved colour index and tactical flag without firing
            // the listeners, so showing the view writes nothing back to the managers. The colour
            // index must be a valid position in targetToggles.
            targetToggles[ScreenEffectManager.GetInstance().GetTargetColorIndex()].SetIsOnWithoutNotify(true);
            tacticalModeToggle.SetIsOnWithoutNotify(VirtualMouse.GetInstance().TacticalMode);
        }

        /// <summary>
        /// Destroys every item built earlier, then instantiates one TrainTaskItem for each loaded
        /// info whose trainType matches. The items are parented under the content transform and
        /// kept in a list so the next switch can remove them.
        /// </summary>
        private void OnTrainTypeChanged(TrainType type)
        {
            //清空挂载下的TrainTaskItem
            foreach (var trainTaskItem in m_TrainTaskItems)
            {
                Destroy(trainTaskItem.gameObject);
            }

            m_TrainTaskItems.Clear();

            foreach (var info in TrainTaskLoader.GetInstance().TrainInfos)
            {
                //顶部toggle切换
                if (info.trainType == type)
                {
                    //实例化TrainTaskItem
                    GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/TrainTaskItem"));
                    TrainTaskItem item = obj.GetComponent<TrainTaskItem>();
                    item.InitTrainTaskItem(info);
                    // Passing false keeps the prefab's local layout values instead of holding its
                    // world position, and the scale is then set back to one.
                    obj.transform.SetParent(m_TrainTaskItemConetnt, false);
                    obj.transform.localScale = Vector3.one;
                    m_TrainTaskItems.Add(item);
                }
            }
        }

        private void OnTargetToggles(int index)
        {
            ScreenEffectManager.GetInstance().SetTargetColorIndex(index);
        }

        private void OnBackButtonClick()
        {
            SceneManager.LoadScene("Home");
        }

        private void OnPanelToggleChanged(Transform panel,bool view)
        {
            panel.gameObject.SetActive(view);
        }

        private void OnRankingButtonClick()
        {
            // Hides this view before showing the ranking view, so only one of the two is open at a
            // time.
            UIManager.GetInstance().HideUIView(this);
            UIManager.GetInstance().ShowUIView(nameof(RankingUIView));
        }

        private void OnTacticalModeToggleValueChanged(bool isOn)
        {
            // The flag is always stored. The settings view opens only when the mode is switched
            // on, and turning it off just clears the flag.
            VirtualMouse.GetInstance().TacticalMode = isOn;
            if (isOn)
            {
                UIManager.GetInstance().ShowUIView(nameof(TacticalModeSettingUIView));
            }
        }
    }
}
