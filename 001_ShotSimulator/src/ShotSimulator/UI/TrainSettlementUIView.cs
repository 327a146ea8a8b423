/*
 * Presents the results of a finished training run and uploads its score. Arguments supply the
 * training handle, and the result data is taken from it. The view update then draws a radar graph
 * and one metric row per metric, writes a date, task name and difficulty line, and uploads the
 * score, drawing the leaderboard that comes back. Each show opens the results tab and switches to
 * ranking after five seconds. Replay and back buttons disable themselves on click and are
 * re-enabled on the next show.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProjectBase.UI;
using ShotSimulator.Train.Info;
using ShotSimulator.Train;
using ShotSimulator.User;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using System;

namespace ShotSimulator.UI
{
    /// <summary>
    /// 结算界面
    /// </summary>
    public class TrainSettlementUIView : BaseUIView
    {
        public Text SettlementInfoText;
        public Toggle totalResultToggle;
        public Toggle rankingToggle;
        public Transform totalResultPanel;
        public Transform rankingPanel;

        [SerializeField] Button replayButton;
        [SerializeField] Button backButton;

        public UIRadar radar;
        public Transform m_MetricsDataItemConetnt;
        /// <summary>
        /// Rows created by GenerateMetricsDataItems, tracked so the next update destroys exactly
        /// these.
        /// </summary>
        List<GameObject> m_MetricsDataItems = new List<GameObject>();
        /// <summary>
        /// Both are set in UpdateArguments and dereferenced by every view update step, so arguments
        /// must arrive before UpdateViewCallBack runs.
        /// </summary>
        BaseTrainHandle handle;
        TrainResultData trainResultData;

        #region 排行榜
        public Transform rankViewContent;
        public RankingItem selfRankingItem;
        #endregion

        protected override void InitUIObjects()
        {
            base.InitUIObjects();

            totalResultToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(totalResultPanel, isOn);
            });

            rankingToggle.onValueChanged.AddListener((isOn) =>
            {
                OnPanelToggleChanged(rankingPanel, isOn);
            });

            replayButton.onClick.AddListener(OnReplayButtonClick);
            backButton.onClick.AddListener(OnBackButtonClick);
        }

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();

            // The buttons disable themselves on click; re-enabling them here lets each new showing
            // accept a click again.
            replayButton.interactable = true;
            backButton.interactable = true;

            totalResultToggle.isOn = true;
            // Stops a pending switch from an earlier show, so only one five-second timer runs.
            if (delayJumpRankingCoroutine != null)
            {
                StopCoroutine(delayJumpRankingCoroutine);
            }
            delayJumpRankingCoroutine = StartCoroutine(DelayJumpRanking());
        }
        Coroutine delayJumpRankingCoroutine;
        IEnumerator DelayJumpRanking()
        {
            yield return new WaitForSeconds(5.0f);
            // Setting the ranking toggle on runs its listener and activates the ranking panel,
            // even if the player is still on the results tab.
            rankingToggle.isOn = true;
        }

        void OnReplayButtonClick()
        {
            // Disabled before the call, so further clicks do nothing until the next show.
            replayButton.interactable = false;
            MonoSingleton<TrainTaskLoader>.GetInstance().ReStartTrain();
        }

        void OnBackButtonClick()
        {
            backButton.interactable = false;
            MonoSingleton<TrainTaskLoader>.GetInstance().FinishTrain();
        }

        protected override void UpdateArguments(params object[] args)
        {
            base.UpdateArguments(args);

            // args[0] is cast with as, so a value that is not a handle leaves handle null and
            // trainResultData keeps whatever an earlier run set.
            handle = args[0] as BaseTrainHandle;
            if (handle != null)
            {
                trainResultData = handle.GetTrainResultData();
            }
        }

        protected override void UpdateViewCallBack()
        {
            base.UpdateViewCallBack();

            GenerateRadar();

            GenerateMetricsDataItems();

            UpdateSettlementInfoDisplay();

            UpdateRanking();
        }

        #region ScreenSettlementInfo
        void UpdateSettlementInfoDisplay()
        {
            SettlementInfoText.text = $"{GetCurrentTime()} {GetCurrentTrainName()} {GetCurrentDifficulty()}";

        }

        string GetCurrentTime()
        {
            // Uses the local clock at display time, formatted as year.month.day hour:minute in
            // 24-hour form.
            return System.DateTime.Now.ToString("yyyy.MM.dd HH:mm");
        }

        string GetCurrentTrainName()
        {
            // Looks up the task's name ID in LanguagesTable for the current locale.
            var name = LocalizationSettings.StringDatabase.GetTableEntry("LanguagesTable", handle.TrainInfo.detail.nameID).Entry.GetLocalizedString();
            return name;
        }

        string GetCurrentDifficulty()
        {
            string difficultyStr = string.Empty;
            // Difficulties other than the three listed give an empty string, which leaves a blank
            // in the info line.
            switch (handle.m_DifficultyType)
            {
                case DifficultyType.Standard:
                    difficultyStr = LocalizationSettings.StringDatabase.GetTableEntry("LanguagesTable", "train_level_recruit").Entry.GetLocalizedString();
                    break;
                case DifficultyType.Advance:
                    difficultyStr = LocalizationSettings.StringDatabase.GetTableEntry("LanguagesTable", "train_level_vanguard").Entry.GetLocalizedString();
                    break;
                case DifficultyType.Professional:
                    difficultyStr = LocalizationSettings.StringDatabase.GetTableEntry("LanguagesTable", "train_level_elite").Entry.GetLocalizedString();
                    break;
            }

            return difficultyStr;
        }

        #endregion

        void OnPanelToggleChanged(Transform panel, bool view)
        {
            panel.gameObject.SetActive(view);
        }

        public void GenerateRadar()
        {
            List<GraphData> data = new List<GraphData>();
            foreach (var item in trainResultData.metricsDic.Values)
            {
                string valueStr = string.Empty;
                // NaN or infinite values display as N/A but are still cast to float for the graph.
                if (double.IsNaN(item.value) || double.IsInfinity(item.value))
                {
                    valueStr = "N/A";
                }
                else
                {
                    switch (item.valueType)
                    {
                        case ShotSimulator.Train.Info.ValueType.Default:
                            valueStr = item.value.ToString();
                            break;
                        case ShotSimulator.Train.Info.ValueType.Percentage:
                            // P0 formats a fraction as a whole percentage, so 0.856 shows as 86
                            // percent, with the sign placed by the current culture.
                            valueStr = item.value.ToString("P0");
                            break;
                    }
                }



                var tableEntry = LocalizationSettings.StringDatabase.GetTableEntry("LanguagesTable", item.typeNameID);
                string metricsName = tableEntry.Entry.GetLocalizedString();

                // The description puts the metric name on a colored first line and the formatted
                // value on the second.
                data.Add(new GraphData
                {
                    StageValues = item.StageValues,
                    _value = (float)item.value,
                    _desc = $"<color=#F2E9B3>{metricsName}</color>\n{valueStr}"
                });
            }
            radar.RefeshRadarGraph(data.ToArray());
        }

        void GenerateMetricsDataItems()
        {
            // Destroys only the rows this view created earlier, then forgets them.
            foreach (var item in m_MetricsDataItems)
            {
                Destroy(item.gameObject);
            }
            m_MetricsDataItems.Clear();
            foreach (var item in trainResultData.metricsDic.Values)
            {
                GameObject metricsObj = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/MetricsItem"));
                var languageLocalize = metricsObj.transform.Find("MetricsTypeText").GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
                // Table and entry are set in code so the metric name follows the current locale.
                languageLocalize.SetTable("LanguagesTable");
                languageLocalize.SetEntry(item.typeNameID);

                if (double.IsNaN(item.value) || double.IsInfinity(item.value))
                    metricsObj.transform.Find("ValueText").GetComponent<Text>().text = "N/A";
                else
                {
                    switch (item.valueType)
                    {
                        case ShotSimulator.Train.Info.ValueType.Default:
                            metricsObj.transform.Find("ValueText").GetComponent<Text>().text = item.value.ToString();
                            break;
                        case ShotSimulator.Train.Info.ValueType.Percentage:
                            metricsObj.transform.Find("ValueText").GetComponent<Text>().text = item.value.ToString("P0");
                            break;
                    }
                }
                // Parented without keeping world position, and with scale forced to 1, so the row
                // takes the content's layout.
                metricsObj.transform.SetParent(m_MetricsDataItemConetnt, false);
                metricsObj.transform.localScale = Vector3.one;
                m_MetricsDataItems.Add(metricsObj);
            }
        }

        void UpdateRanking()
        {
            ModeType modeType = ModeType.NonTactical;
            // The leaderboard mode follows the tactical setting chosen on the settings screen.
            if (MonoSingleton<VirtualMouse>.GetInstance().TacticalMode == true) modeType = ModeType.Tactical;
            // timeFilterType is left unset, so the upload sends its default value.
            RankingFilter rankingFilter = new RankingFilter()
            {
                trainTaskType = handle.TrainInfo.trainTaskType,
                difficultyType = handle.m_DifficultyType,
                modeType = modeType,
                firearmDeviceType = MonoSingleton<TrainTaskLoader>.GetInstance().CurFirearmData.firearmDeviceType,
            };

            // The cast truncates toward zero: a score of 87.9 is uploaded as 87.
            int newScore = (int)trainResultData.GetMetrics(MetricsType.Score).value;
            // The leaderboard returned for the upload is drawn in the callback, so the ranking
            // panel fills only after the response.
            MonoSingleton<UserManager>.GetInstance().UploadCustomLeaderboard(rankingFilter, newScore, result =>
            {
                var datas = JsonConvert.DeserializeObject<List<RankingData>>(JsonConvert.SerializeObject(result.data, Formatting.Indented));

                UpdateRankingView(datas);
            });
        }

        void UpdateRankingView(List<RankingData> datas)
        {
            foreach (Transform child in rankViewContent)
            {
                Destroy(child.gameObject);
            }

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

                        // A self entry ranked above 4 appears only in the pinned item; ranks 4 and
                        // below are also listed.
                        if (datas[i].rank > 4) continue;
                    }

                    // Uses the settlement variant of the row prefab.
                    RankingItem item = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Ranking/SettlementRankingItem"))
                        .GetComponent<RankingItem>();
                    item.transform.SetParent(rankViewContent, false);
                    item.SetRankData(datas[i]);
                }
            }
        }
    }
}
