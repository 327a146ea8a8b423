/*
 * Training asset for the small-target shooting task. Its context-menu actions add
 * SmallTargetShotTrainInfoDifficultyData and the score data declared here, after the base steps.
 * The spider-shot difficulty fields, duration and distance, are also declared here and registered
 * by SpiderShotTrainInfo.
 */
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    [CreateAssetMenu(fileName = "SmallTargetShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/速度/微小目标射击")]
    public class SmallTargetShotTrainInfo : BaseTrainInfo
    {
        /// <summary>
        /// Runs from the asset's Inspector context menu; base setup runs before this task's
        /// difficulty row type is added.
        /// </summary>
        [ContextMenu("初始化难度配置")]
        public override void ConfigDifficultyData()
        {
            base.ConfigDifficultyData();
            //生成配置表类型
            AddDifficultyData<SmallTargetShotTrainInfoDifficultyData>();
        }

        [ContextMenu("初始化得分配置")]
        public override void ConfigScoreData()
        {
            base.ConfigScoreData();
            AddScoreData<SmallTargetShotTrainScoreData>();
        }
    }

    /// <summary>
    /// 微小目标射击 - 得分数据
    /// </summary>
    public class SmallTargetShotTrainScoreData : BaseScoreData
    {
        public int firstBaseScore;
        public int secondBaseScore;
        public float comboMul;
        public float bestHitMul;
        public float missPunitiveMul;
        public float timeOutPunitiveMul;
    }

    /// <summary>
    /// 蜘蛛射击 - 难度数据
    /// </summary>
    [System.Serializable]
    public class SpiderShotTrainDifficultyData : BaseDifficultyData
    {
        /// <summary>
        /// 目标持续时间
        /// </summary>
        public float duration;
        public float distance;
    }
}
