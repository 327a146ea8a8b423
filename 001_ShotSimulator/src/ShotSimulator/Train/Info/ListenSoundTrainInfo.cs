/*
 * Listen sound training asset; the context-menu items clear the difficulty or score list and add
 * three listen sound entries, for Standard, Advance and Professional.
 */
using BaseData;
using ShotSimulator.Train.Metrics;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "ListenSoundTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/觉察/听声射击")]
	public class ListenSoundTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<ListenSoundTrainInfoDifficultyData>();
		}

		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<ListenSoundTrainScoreData>();
		}
	}
}
