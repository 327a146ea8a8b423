/*
 * Horizontal motion scoring per difficulty: three tiered base scores and multipliers for combo,
 * best hit, miss and timeout.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 横移射击
	public class HorizontalMotionShotTrainScoreData : BaseScoreData
	{
		public int firstBaseScore;
		public int secondBaseScore;
		public int thirdBaseScore;
		public float comboMul;
		public float bestHitMul;
		public float missPunitiveMul;
		public float timeOutPunitiveMul;
	}
}
