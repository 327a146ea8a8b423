/*
 * Pistol sniper training asset; the context-menu items clear the difficulty or score list and
 * refill it with three pistol sniper entries, one per level.
 */
using BaseData;
using ShotSimulator.Train.Metrics;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "PistolSniperTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/精准度/手枪狙击")]
	public class PistolSniperTrainInfo: BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<PistolSniperTrainInfoDifficultyData>();
		}

		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<PistolSniperTrainScoreData>();
		}

	}
}
