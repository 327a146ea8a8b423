/*
 * Enemy tide training asset whose two context-menu actions each clear their list and refill it
 * with three entries of this drill's difficulty or score type, one per level.
 */
using UnityEngine;
using BaseData;
using ShotSimulator.Train.Metrics;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "EnemyTideShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/快速/敌潮射击")]
	public class EnemyTideShotTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();
			AddDifficultyData<EnemyTideShotTrainDifficultyData>();
		}

        [ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<EnemyTideShotTrainScoreData>();
		}

	}
}
