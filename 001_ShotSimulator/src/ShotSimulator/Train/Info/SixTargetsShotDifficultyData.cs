/*
 * Six targets difficulty entry holding only the target distance.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 六目标射击 - 难度相关数据
	[Serializable]
	public class SixTargetsShotDifficultyData : BaseDifficultyData
	{
		public float distance;    // 目标距离
	}
}
