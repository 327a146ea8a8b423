/*
 * Observe shot difficulty entry holding only the target distance.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 难度相关数据
	[Serializable]
	public class ObserveShotTrainDifficultyData : BaseDifficultyData
	{
		public float distance;   // 目标距离
	}
}
