/*
 * Grid shot scoring per difficulty: one base score plus combo, best-hit and miss multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 网格射击
	public class GridShotTrainScoreData : BaseScoreData
	{
		public int baseScore;
		public float comboMul;
		public float bestHitMul;
		public float missPunitiveMul;
	}
}
