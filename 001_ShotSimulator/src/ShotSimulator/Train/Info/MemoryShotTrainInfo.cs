/*
 * Memory shot training asset; each context-menu item wipes its list and refills it with three
 * memory shot entries, one for every difficulty level.
 */
using UnityEngine;
using BaseData;
using ShotSimulator.Train.Metrics;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "MemoryShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/认知/记忆射击")]
	public class MemoryShotTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<MemoryShotTrainDifficultyData>();
		}

		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<MemoryShotTrainScoreData>();
		}

	}
}
