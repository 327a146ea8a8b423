/*
 * Training asset for the ball-tracking task. Its context-menu actions add
 * TrackBallTrainDifficultyData, declared with the switch-target asset, and the score data declared
 * here. That score data holds a single base score.
 */
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    [CreateAssetMenu(fileName = "TrackBallTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/追踪/球体追枪")]
    public class TrackBallTrainInfo : BaseTrainInfo
    {
        /// <summary>
        /// Runs from the Inspector context menu; the base step runs before the type-specific row is
        /// added.
        /// </summary>
        [ContextMenu("初始化难度配置")]
        public override void ConfigDifficultyData()
        {
            base.ConfigDifficultyData();
            //生成配置表类型
            AddDifficultyData<TrackBallTrainDifficultyData>();
        }

        [ContextMenu("初始化得分配置")]
        public override void ConfigScoreData()
        {
            base.ConfigScoreData();
            AddScoreData<TrackBallTrainScoreData>();
        }
    }

    /// <summary>
    /// 球体追枪 - 得分数据
    /// </summary>
    public class TrackBallTrainScoreData : BaseScoreData
    {
        public int baseScore;
        public float comboMul;
        public float missPunitiveMul;
    }
}
