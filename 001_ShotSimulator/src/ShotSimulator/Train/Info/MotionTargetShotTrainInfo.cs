/*
 * Moving target training asset; its two context-menu items rebuild the difficulty and score lists
 * as three moving target entries, one for each difficulty level.
 */
using UnityEngine;
using BaseData;
using ShotSimulator.Train.Metrics;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "MotionTargetShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/精准度/运动目标射击")]
	public class MotionTargetShotTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<MotionTargetShotTrainDifficultyData>();
		}

		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<MotionTargetShotTrainScoreData>();
		}

	}
}
