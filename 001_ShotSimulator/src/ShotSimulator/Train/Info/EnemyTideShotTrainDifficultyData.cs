/*
 * Enemy tide difficulty entry: target count, target speed, chance of taking cover, spawn boundary
 * distance and crouch time share.
 */
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 敌潮射击
	public class EnemyTideShotTrainDifficultyData : BaseDifficultyData
	{
		public int targetNums;               // 目标数量
		public float speed;                   // 目标运动速度

		public float hideProbability;      // 进入掩体概率	

		public float boundaryDistance;        // 生成边界距离

		public float crouchTimeProportion;	// 蹲伏时间比例

	}
}
