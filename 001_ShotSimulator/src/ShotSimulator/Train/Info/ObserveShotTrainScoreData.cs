/*
 * Observe shot scoring: best and common base scores plus a combo multiplier.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 观察射击得分数据
	public class ObserveShotTrainScoreData : BaseScoreData
	{
		public int bestBaseScore;
		public int commonBaseScore;
		public float comboMul;
	}
}
