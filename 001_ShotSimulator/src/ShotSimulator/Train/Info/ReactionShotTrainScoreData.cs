/*
 * Reaction shot scoring: near and far base scores with combo, best-hit and miss multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 反应射击得分数据
	public class ReactionShotTrainScoreData : BaseScoreData
	{
		public int nearBaseScore;
		public int farBaseScore;
		public float comboMul;
		public float bestHitMul;
		public float missPunitiveMul;
	}
}
