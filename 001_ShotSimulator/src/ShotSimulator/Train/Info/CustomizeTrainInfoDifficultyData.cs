/*
 * Difficulty entry adding nothing beyond the inherited difficulty type.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	[Serializable]
	public class CustomizeTrainInfoDifficultyData : BaseDifficultyData
	{
	}
}
