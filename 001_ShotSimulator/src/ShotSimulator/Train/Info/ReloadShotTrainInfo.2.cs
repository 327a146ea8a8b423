/*
 * Training asset for the reload-shot task. Its context-menu actions add this task's difficulty and
 * score row types after the base steps. The small-target difficulty data, a single duration field,
 * is declared here and registered by SmallTargetShotTrainInfo.
 */
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    [CreateAssetMenu(fileName = "ReloadShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/速度/换弹设计")]
    public class ReloadShotTrainInfo : BaseTrainInfo
    {
        /// <summary>
        /// Runs from the Inspector context menu, with the base setup first.
        /// </summary>
        [ContextMenu("初始化难度配置")]
        public override void ConfigDifficultyData()
        {
            base.ConfigDifficultyData();
            //生成配置表类型
            AddDifficultyData<ReloadShotTrainInfoDifficultyData>();
        }

        [ContextMenu("初始化得分配置")]
        public override void ConfigScoreData()
        {
            base.ConfigScoreData();
            AddScoreData<ReloadShotTrainScoreData>();
        }
    }

    /// <summary>
    /// 微小目标射击 - 难度数据
    /// </summary>
    [System.Serializable]
    public class SmallTargetShotTrainInfoDifficultyData : BaseDifficultyData
    {
        /// <summary>
        /// 目标持续时间
        /// </summary>
        public float duration;
    }
}
