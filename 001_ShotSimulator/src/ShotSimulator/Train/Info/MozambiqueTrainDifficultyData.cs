/*
 * Mozambique difficulty entry holding only the target distance.
 */
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 莫桑比克射击
	public class MozambiqueTrainDifficultyData : BaseDifficultyData
	{
		public float distance;    // 目标距离
	}
}
