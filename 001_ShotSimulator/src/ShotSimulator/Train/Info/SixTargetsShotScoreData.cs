/*
 * Six targets scoring: one base score plus combo, best-hit and miss multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 六目标射击 - 得分相关数据
	public class SixTargetsShotScoreData : BaseScoreData
	{
		public int baseScore;
		public float comboMul;
		public float bestHitMul;
		public float missPunitiveMul;
	}
}
