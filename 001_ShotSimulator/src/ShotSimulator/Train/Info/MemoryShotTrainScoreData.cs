/*
 * Memory shot scoring: double wheel base score, combo and best-hit multipliers, and a false-hit
 * penalty.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 记忆射击得分数据
	public class MemoryShotTrainScoreData : BaseScoreData
	{
		public int doubleWheelBaseScore;
		public float comboMul;
		public float bestHitMul;
		public float doubleWheelFalsePunitiveMul;
	}
}
