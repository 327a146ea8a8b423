/*
 * Judge shot difficulty entry: target distance and observation time.
 */
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 判断射击难度数据
	public class JudgeShotTrainDifficultyData : BaseDifficultyData
	{
		public float targetDistance;				// 目标距离
		public float observeTime;					// 观察时间

	}
}
