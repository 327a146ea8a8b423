/*
 * Horizontal motion difficulty entry holding only the target motion speed.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 横移射击

	[Serializable]
	public class HorizontalMotionShotTrainDifficultyData : BaseDifficultyData
	{
		public float motionSpeed;     // 运动速度
	}
}
