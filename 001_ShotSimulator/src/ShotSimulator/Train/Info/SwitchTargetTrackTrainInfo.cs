/*
 * Training asset for the switch-target tracking task. Its context-menu actions add
 * SwitchTargetTrackDifficultyData and the score data declared here, after the base steps. The
 * ball-tracking difficulty data, target distance and speed, is also declared here and registered
 * by TrackBallTrainInfo.
 */
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    [CreateAssetMenu(fileName = "SwitchTargetTrackTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/追踪/切换目标追枪")]
    public class SwitchTargetTrackTrainInfo : BaseTrainInfo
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
            AddDifficultyData<SwitchTargetTrackDifficultyData>();
        }

        [ContextMenu("初始化得分配置")]
        public override void ConfigScoreData()
        {
            base.ConfigScoreData();
            AddScoreData<SwitchTargetTrackTrainScoreData>();
        }
    }

    /// <summary>
    /// 切换目标追枪 - 得分数据
    /// </summary>
    public class SwitchTargetTrackTrainScoreData : BaseScoreData
    {
        public int firstBaseScore;
        public int secondBaseScore;
        public float comboMul;
        public float missPunitiveMul;
    }

    /// <summary>
    /// 球体追枪 - 难度数据
    /// </summary>
    [System.Serializable]
    public class TrackBallTrainDifficultyData : BaseDifficultyData
    {
        /// <summary>
        /// 目标距离
        /// </summary>
        public float targetDistance;
        /// <summary>
        /// 目标移动速度
        /// </summary>
        public float speed;
    }
}
