/*
 * Judge shot scoring: single and double wheel base scores, combo and best-hit multipliers, and
 * single-miss, double-miss, false-hit and timeout penalties.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 判断射击得分数据
	public class JudgeShotTrainScoreData : BaseScoreData
	{
		public int singleWheelBaseScore;
		public int doubleWheelBaseScore;
		public float comboMul;
		public float bestHitMul;
		public float singleWheelMissPunitiveMul;
		public float doubleWheelMissPunitiveMul;
		public float doubleWheelFalsePunitiveMul;
		public float doubleWheelOutTimePunitiveMul;
	}
}
