/*
 * Six targets training asset; each context-menu item clears its list and adds three six targets
 * entries, one each for Standard, Advance and Professional.
 */
using BaseData;
using ShotSimulator.Train.Metrics;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "SixTargetsShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/精准度/六目标射击")]
	public class SixTargetsShotTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<SixTargetsShotDifficultyData>();
		}

		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<SixTargetsShotScoreData>();
		}
	}
}
