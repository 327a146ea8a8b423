/*
 * Custom training asset whose context-menu action clears the difficulty list and refills it with
 * three empty entries, one per level.
 */
using UnityEngine;
using BaseData;
using ShotSimulator.Train.Metrics;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "CustomizeTrainInfo", menuName = "ShotSimulator/ScriptableObject/训练数据/自定义/自定义1")]
	public class CustomizeTrainInfo : BaseTrainInfo
	{
		[ContextMenu("初始化难度配置")]
		public override void ConfigDifficultyData()
		{
			base.ConfigDifficultyData();

			AddDifficultyData<CustomizeTrainInfoDifficultyData>();
		}	
	}
}
