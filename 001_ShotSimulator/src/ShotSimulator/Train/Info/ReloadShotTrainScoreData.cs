/*
 * Reload shot scoring: one base score with combo, miss and timeout multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 换弹射击
	public class ReloadShotTrainScoreData : BaseScoreData
	{
		public int baseScore;
		public float comboMul;
		public float missPunitiveMul;
		public float timeOutPunitiveMul;
	}
}
