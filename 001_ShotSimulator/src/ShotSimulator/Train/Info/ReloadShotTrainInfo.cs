/*
 * Reload shot training asset whose context-menu items reset its difficulty and score lists to
 * three reload entries each, one per level. The same file also declares a serializable small
 * target difficulty entry that holds a target duration.
 */
using UnityEngine;
using BaseData;
using ShotSimulator.Train.Metrics;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "ReloadShotTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/快速/换弹射击")]
	public class ReloadShotTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<ReloadShotTrainInfoDifficultyData>();
		}

		[ContextMenu("初始化得分配置")]
		public override void ConfigScoreData()
		{
			base.ConfigScoreData();

			AddScoreData<ReloadShotTrainScoreData>();
		}

	}

	/// <summary>
	/// 微小目标射击 - 难度数据
	/// </summary>
	[System.Serializable]
	public class SmallTargetShotTrainInfoDifficultyData : BaseDifficultyData
	{
		/// <summary>
		/// 目标持续时间
		/// </summary>
		public float duration;
	}
}
