/*
 * Listen sound scoring: best and common base scores plus a combo multiplier.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 听声射击得分数据
	public class ListenSoundTrainScoreData : BaseScoreData
	{
		public int bestBaseScore;
		public int commonBaseScore;
		public float comboMul;
	}
}
