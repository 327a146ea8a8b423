/*
 * Pistol sniper difficulty entry holding only the target distance.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{

	// 手枪狙击训练 - 难度相关数据
	[Serializable]
	public class PistolSniperTrainInfoDifficultyData : BaseDifficultyData
	{
		public float distance;    // 目标距离
	}
}
