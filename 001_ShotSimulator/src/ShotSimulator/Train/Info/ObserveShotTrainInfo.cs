/*
 * Observe shot training asset; each context-menu item resets its list to three observe shot
 * entries, one per difficulty level.
 */
using BaseData;
using ShotSimulator.Train.Metrics;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "ObserveShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/觉察/观察射击")]
	public class ObserveShotTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<ObserveShotTrainDifficultyData>();
		}
		
		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<ObserveShotTrainScoreData>();
		}
	}
}
