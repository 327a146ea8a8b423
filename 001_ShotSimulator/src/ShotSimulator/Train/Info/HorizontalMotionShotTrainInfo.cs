/*
 * Horizontal motion training asset; each context-menu item empties its list, then adds one
 * horizontal motion difficulty or score entry for each of the three levels.
 */
using UnityEngine;
using BaseData;
using ShotSimulator.Train.Metrics;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "HorizontalMotionShotTrain", menuName = "ShotSimulator/ScriptableObject/训练数据/速度/横移射击")]
	public class HorizontalMotionShotTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<HorizontalMotionShotTrainDifficultyData>();
		}

		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<HorizontalMotionShotTrainScoreData>();
		}
	}
}
