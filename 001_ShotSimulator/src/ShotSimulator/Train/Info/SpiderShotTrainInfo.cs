/*
 * Training asset for the spider-shot task. Its context-menu actions add
 * SpiderShotTrainDifficultyData and the score data declared here, after the base steps. The
 * horizontal-motion difficulty data, a single motion distance, is also declared here and
 * registered by HorizontalMotionTargetTrackTrainInfo.
 */
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    [CreateAssetMenu(fileName = "SpiderShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/速度/蜘蛛射击")]
    public class SpiderShotTrainInfo : BaseTrainInfo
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
            AddDifficultyData<SpiderShotTrainDifficultyData>();
        }

        [ContextMenu("初始化得分配置")]
        public override void ConfigScoreData()
        {
            base.ConfigScoreData();
            AddScoreData<SpiderShotTrainScoreData>();
        }
    }

    /// <summary>
    /// 蜘蛛射击 - 得分数据
    /// </summary>
    public class SpiderShotTrainScoreData : BaseScoreData
    {
        public int firstBaseScore;
        public int secondBaseScore;
        public float comboMul;
        public float bestHitMul;
        public float missPunitiveMul;
        public float timeOutPunitiveMul;
    }

    /// <summary>
    /// 横移目标追枪 - 难度数据
    /// </summary>
    [System.Serializable]
    public class HorizontalMotionTargetTrackTrainDifficultyData : BaseDifficultyData
    {
        /// <summary>
        /// 目标横移距离
        /// </summary>
        public float horizontalMotionDistance;
    }
}
