/*
 * Mozambique scoring: three tiered base scores with best-hit, false-hit, miss and timeout
 * multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 莫桑比克射击
	public class MozambiqueTrainScoreData : BaseScoreData
	{
		public int firstBaseScore;
		public int secondBaseScore;
		public int thirdBaseScore;
		public float bestHitMul;
		public float falsePunitiveMul;
		public float missPunitiveMul;
		public float outTimePunitiveMul;
	}
}
