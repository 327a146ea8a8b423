/*
 * Listen sound difficulty entry holding only the volume.
 */
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 听声射击难度数据
	[Serializable]
	public class ListenSoundTrainInfoDifficultyData : BaseDifficultyData
	{
		public float volume;    // 音量
	}

	
}
