/*
 * Memory shot difficulty entry holding only the observation time.
 */
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	public class MemoryShotTrainDifficultyData : BaseDifficultyData
	{
		public float observeTime;    // 观察时间
	}
}
