/*
 * Reaction shot training asset; its context-menu items rebuild the difficulty and score lists with
 * three reaction shot entries each, one for every difficulty level.
 */
using UnityEngine;
using BaseData;
using ShotSimulator.Train.Metrics;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "ReactionShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/快速/反应射击")]
	public class ReactionShotTrainInfo : BaseTrainInfo
	{
		
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();
			AddDifficultyData<ReactionShotTrainDifficultyData>();
		}

        [ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<ReactionShotTrainScoreData>();
		}

	}
}
