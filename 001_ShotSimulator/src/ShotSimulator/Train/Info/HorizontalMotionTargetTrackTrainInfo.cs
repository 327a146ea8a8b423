/*
 * Training asset for the horizontal-motion tracking task. Its context-menu actions add this task's
 * difficulty and score row types after the base steps. The score fields for this task are declared
 * here, along with the difficulty fields that SwitchTargetTrackTrainInfo registers.
 */
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    [CreateAssetMenu(fileName = "HorizontalMotionTargetTrackTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/追踪/横移目标追枪")]
    public class HorizontalMotionTargetTrackTrainInfo : BaseTrainInfo
    {
        /// <summary>
        /// Runs from the asset's Inspector context menu; the base step runs first, then
        /// AddDifficultyData adds this task's difficulty row type.
        /// </summary>
        [ContextMenu("生成难度配置")]
        public override void ConfigDifficultyData()
        {
            base.ConfigDifficultyData();
            //生成配置表类型
            AddDifficultyData<HorizontalMotionTargetTrackTrainDifficultyData>();
        }

        [ContextMenu("初始化得分配置")]
        public override void ConfigScoreData()
        {
            base.ConfigScoreData();
            AddScoreData<HorizontalMotionTargetTrackTrainScoreData>();
        }
    }

    /// <summary>
    /// 横移目标追枪 - 得分数据
    /// </summary>
    public class HorizontalMotionTargetTrackTrainScoreData : BaseScoreData
    {
        public int firstBaseScore;
        public int secondBaseScore;
        public float comboMul;
        public float missPunitiveMul;
    }

    /// <summary>
    /// 切换目标追枪 - 难度数据
    /// </summary>
    [System.Serializable]
    public class SwitchTargetTrackDifficultyData : BaseDifficultyData
    {
        /// <summary>
        /// 目标横移速度
        /// </summary>
        public float motionSpeed;
        /// <summary>
        /// 目标横移距离
        /// </summary>
        public float targetDistance;
    }
}
