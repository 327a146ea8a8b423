/*
 * Grid shot difficulty entry holding just the target distance.
 */
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 网格射击
	public class GridShotTrainDifficultyData : BaseDifficultyData
	{
		public float targetDistance;    // 目标距离
	}
}
