/*
 * Reload shot difficulty entry: target distance and reload duration.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 换弹射击
	[Serializable]
	public class ReloadShotTrainInfoDifficultyData : BaseDifficultyData
	{
		public float distance;       // 目标距离
		public float duration;        // 换弹持续时间
	}
}
