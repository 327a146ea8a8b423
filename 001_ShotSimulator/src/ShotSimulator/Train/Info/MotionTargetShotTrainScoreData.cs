/*
 * Moving target scoring: separate base scores for static and moving targets, plus combo, best-hit,
 * miss and timeout multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 运动目标射击训练 - 得分相关数据
	public class MotionTargetShotTrainScoreData : BaseScoreData
	{
		public int staticBaseScore;
		public int motionBaseScore;
		public float comboMul;
		public float bestHitMul;
		public float missPunitiveMul;
		public float outTimePunitiveMul;
	}
}
