/*
 * Moving target difficulty entry: target distance and target speed.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 运动目标射击训练 - 难度相关数据
	[Serializable]
	public class MotionTargetShotTrainDifficultyData : BaseDifficultyData
	{
		public float targetDistance;	// 目标距离
		public float speed;				// 目标运动速度
	}		
}
