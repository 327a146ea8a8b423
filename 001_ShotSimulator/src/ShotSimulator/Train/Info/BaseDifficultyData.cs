using BaseData;
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 难度基础数据（通用）
	[Serializable]
	public class BaseDifficultyData
	{
		// 难度类型
		public DifficultyType difficultyType;
	}

}
