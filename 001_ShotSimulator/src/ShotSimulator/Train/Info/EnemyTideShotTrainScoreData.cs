/*
 * Enemy tide scoring per difficulty: head and body base scores with combo, best-hit and miss
 * multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 敌潮射击
	public class EnemyTideShotTrainScoreData : BaseScoreData
	{
		public int headHitBaseScore;
		public int bodyHitBaseScore;
		public float comboMul;
		public float bestHitMul;
		public float missPunitiveMul;
	}
}
