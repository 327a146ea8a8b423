/*
 * Pistol sniper scoring: one base score with combo, best-hit, miss and timeout multipliers.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 手枪狙击训练 - 得分相关数据
	public class PistolSniperTrainScoreData : BaseScoreData
	{
		public int baseScore;
		public float comboMul;
		public float bestHitMul;
		public float missPunitiveMul;
		public float outTimePunitiveMul;
	}
}
