/*
 * Shows a leaderboard filtered by five independent choices: time range, train task, difficulty,
 * mode and firearm device. Each filter group is a list of toggles, and each toggle carries a tag
 * component that gives its enum value. Turning a toggle on stores that value through a property
 * whose setter at once requests a new leaderboard, then copies the toggle's localized label into
 * the matching header. Showing the view also requests a leaderboard with whatever filters are
 * stored. Each response is rebuilt into rows under the content transform, and the player's own
 * entry is pinned in a separate item.
 */
using Newtonsoft.Json;
using ProjectBase.UI;
using ShotSimulator.User;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    public class RankingUIView : BaseUIView
    {
        public Button backButton;
        public Transform rankViewContent;

        /// <summary>
        /// Pinned row for the player's own entry; it stays hidden unless the response contains an
        /// entry flagged as self.
        /// </summary>
        public RankingItem selfRankingItem;
        /// <summary>
        /// Each toggle in these five lists needs the matching enum tag component and a
        /// LocalizeStringEvent in its children, because the init methods read both.
        /// </summary>
        [SerializeField] public List<Toggle> m_TimeFilterToggles = new List<Toggle>();
        [SerializeField] public List<Toggle> m_TrainTaskToggles = new List<Toggle>();
        [SerializeField] public List<Toggle> m_DifficultyTypeToggles = new List<Toggle>();
        [SerializeField] public List<Toggle> m_ModeTypeToggles = new List<Toggle>();
        [SerializeField] public List<Toggle> m_DeviceTypeToggles = new List<Toggle>();
        /// <summary>
        /// Header labels; each takes the string reference of the toggle last switched on in its
        /// group.
        /// </summary>
        public UnityEngine.Localization.Components.LocalizeStringEvent TimeLocalize;
        public UnityEngine.Localization.Components.LocalizeStringEvent TrainTaskLocalize;
        public UnityEngine.Localization.Components.LocalizeStringEvent DifficultyLocalize;
        public UnityEngine.Localization.Components.LocalizeStringEvent modeLocalize;
        public UnityEngine.Localization.Components.LocalizeStringEvent deviceLocalize;

        #region TimeFilter 时间切换
        /// <summary>
        /// Until a toggle in the group turns on, this holds the enum's default value, and that
        /// value is what the first request sends.
        /// </summary>
        TimeFilterType current_TimeFilterType;
        public Text timeFilterTypeText;
        #endregion

        #region ModeType 训练任务切换
        TrainTaskType current_TrainTaskType;
        public Text trainTaskTypeText;
        #endregion

        #region ModeType 难度切换
        DifficultyType current_DifficultyType;
        public Text difficultyTypeText;
        #endregion

        #region ModeType 模式切换
        ModeType current_ModeType;
        public Text modeTypeText;
        #endregion

        #region DeviceType 设备切换
        FirearmDeviceType current_FirearmDeviceType;
        public Text deviceTypeTypeText;
        #endregion

        protected override void InitUIObjects()
        {
            base.InitUIObjects();

            backButton.onClick.AddListener(OnBackButtonClick);

            InitTimeFilterPanel();
            InitTrainTaskFilterPanel();
            InitDifficultyTypeFilterPanel();
            InitModeTypeFilterPanel();
            InitDeviceTypeFilterPanel();
        }

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();

            // Fetches on every show, using the filters kept from the previous visit, since nothing
            // here resets the fields.
            GetRankingByCurrentFilter();
        }

        void OnBackButtonClick()
        {
            MonoSingleton<UIManager>.GetInstance().HideUIView(this);
            MonoSingleton<UIManager>.GetInstance().ShowUIView("TrainTaskInfoUIView");
        }

        TimeFilterType Current_TimeFilterType
        {
            get { return current_TimeFilterType; }
            // Every assignment, even of the same value, issues a new leaderboard request; all five
            // filter properties behave this way.
            set
            {
                current_TimeFilterType = value;
                GetRankingByCurrentFilter();
            }
        }
        void InitTimeFilterPanel()
        {
            for (int i = 0; i < m_TimeFilterToggles.Count; i++)
            {
                // Copied per iteration so each listener captures its own index rather than the
                // loop variable's final value.
                int _index = i;
                // The enum value is read once here, so a tag changed after initialization has no
                // effect on what the toggle selects.
                TimeFilterType type = m_TimeFilterToggles[_index].GetComponent<Tool.TimeTypeEnumTag>().m_TimeFilterType;
                m_TimeFilterToggles[_index].onValueChanged.AddListener((bool isOn) =>
                {
                    // A toggle turning off does nothing; only the toggle switching on updates the
                    // filter and label.
                    if (isOn)
                    {
                        // Assigning through the property starts the fetch before the header label
                        // is changed.
                        Current_TimeFilterType = type;
                        TimeLocalize.StringReference = m_TimeFilterToggles[_index].GetComponentInChildren<UnityEngine.Localization.Components.LocalizeStringEvent>().StringReference;
                    }
                });
            }
        }
        TrainTaskType Current_TrainTaskType
        {
            get { return current_TrainTaskType; }
            set
            {
                current_TrainTaskType = value;
                GetRankingByCurrentFilter();
            }
        }
        void InitTrainTaskFilterPanel()
        {
            for (int i = 0; i < m_TrainTaskToggles.Count; i++)
            {
                int _index = i;
                TrainTaskType _type = m_TrainTaskToggles[_index].GetComponent<Tool.TrainTaskTypeEnumTag>().m_TrainTaskType;
                m_TrainTaskToggles[_index].onValueChanged.AddListener((bool isOn) =>
                {
                    if (isOn)
                    {
                        Current_TrainTaskType = _type;
                        TrainTaskLocalize.StringReference = m_TrainTaskToggles[_index].GetComponentInChildren<UnityEngine.Localization.Components.LocalizeStringEvent>().StringReference;
                    }
                });
            }
        }
        DifficultyType Current_DifficultyType
        {
            get { return current_DifficultyType; }
            set
            {
                current_DifficultyType = value;
                GetRankingByCurrentFilter();
            }
        }
        void InitDifficultyTypeFilterPanel()
        {
            for (int i = 0; i < m_DifficultyTypeToggles.Count; i++)
            {
                int _index = i;
                DifficultyType _type = m_DifficultyTypeToggles[_index].GetComponent<Tool.DifficultyTypeEnumTag>().m_DifficultyType;
                m_DifficultyTypeToggles[_index].onValueChanged.AddListener((bool isOn) =>
                {
                    if (isOn)
                    {
                        Current_DifficultyType = _type;
                        DifficultyLocalize.StringReference = m_DifficultyTypeToggles[_index].GetComponentInChildren<UnityEngine.Localization.Components.LocalizeStringEvent>().StringReference;
                    }
                });
            }
        }

        ModeType Current_ModeType
        {
            get { return current_ModeType; }
            set
            {
                current_ModeType = value;
                GetRankingByCurrentFilter();
            }
        }
        void InitModeTypeFilterPanel()
        {
            for (int i = 0; i < m_ModeTypeToggles.Count; i++)
            {
                int _index = i;
                ModeType _type = m_ModeTypeToggles[_index].GetComponent<Tool.ModeTypeEnumTag>().m_ModeType;
                m_ModeTypeToggles[_index].onValueChanged.AddListener((bool isOn) =>
                {
                    if (isOn)
                    {
                        Current_ModeType = _type;
                        modeLocalize.StringReference = m_ModeTypeToggles[_index].GetComponentInChildren<UnityEngine.Localization.Components.LocalizeStringEvent>().StringReference;
                    }
                });
            }
        }

        FirearmDeviceType Current_FirearmDeviceType
        {
            get { return current_FirearmDeviceType; }
            set
            {
                current_FirearmDeviceType = value;
                GetRankingByCurrentFilter();
            }
        }
        void InitDeviceTypeFilterPanel()
        {
            for (int i = 0; i < m_DeviceTypeToggles.Count; i++)
            {
                int _index = i;
                FirearmDeviceType _type = m_DeviceTypeToggles[_index].GetComponent<Tool.DeviceTypeEnumTag>().m_DeviceType;
                m_DeviceTypeToggles[_index].onValueChanged.AddListener((bool isOn) =>
                {
                    if (isOn)
                    {
                        Current_FirearmDeviceType = _type;
                        deviceLocalize.StringReference = m_DeviceTypeToggles[_index].GetComponentInChildren<UnityEngine.Localization.Components.LocalizeStringEvent>().StringReference;
                    }
                });
            }
        }

        /// <summary>
        /// Builds a filter from all five current values and hands it to the user manager; the view
        /// is redrawn only inside the callback, once the result arrives.
        /// </summary>
        void GetRankingByCurrentFilter()
        {
            RankingFilter rankingFilter = new RankingFilter()
            {
                trainTaskType = Current_TrainTaskType,
                difficultyType = Current_DifficultyType,
                modeType = Current_ModeType,
                firearmDeviceType = Current_FirearmDeviceType,
                timeFilterType = Current_TimeFilterType
            };
            MonoSingleton<UserManager>.GetInstance().GetCustomLeaderboard(rankingFilter, result =>
            {
                // Round-trips result.data through JSON text to turn whatever object shape it has
                // into a typed list of RankingData.
                var datas = JsonConvert.DeserializeObject<List<RankingData>>(JsonConvert.SerializeObject(result.data, Formatting.Indented));

                UpdateRankingView(datas);
            });
        }

        void UpdateRankingView(List<RankingData> datas)
        {
            // Clears every child of the content before rebuilding, whatever created it.
            foreach (Transform child in rankViewContent)
            {
                Destroy(child.gameObject);
            }

            // The self item is reset and hidden first, so it stays hidden when the list is null or
            // has no self entry.
            selfRankingItem.Reset();
            selfRankingItem.gameObject.SetActive(false);

            if (datas != null)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    if (datas[i].isSelf)
                    {
                        selfRankingItem.gameObject.SetActive(true);
                        selfRankingItem.SetRankData(datas[i]);

                        // A self entry ranked above 4 is shown only in the pinned item; for
                        // example rank 7 is pinned only, while rank 3 is pinned and also listed.
                        if (datas[i].rank > 4) continue;
                    }

                    // Loads the row prefab from Resources for each listed entry; SetParent with
                    // false keeps the prefab's local layout instead of its world position.
                    RankingItem item = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Ranking/RankingItem")).GetComponent<RankingItem>();
                    item.transform.SetParent(rankViewContent, false);
                    item.SetRankData(datas[i]);
                }
            }
        }
    }
}
