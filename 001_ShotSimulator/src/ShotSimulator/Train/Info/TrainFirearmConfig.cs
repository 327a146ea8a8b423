/*
 * Per-task firearm settings embedded in each training asset; the three flags default to false and
 * the magazine capacity to zero.
 */
using BaseData;
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 枪械配置数据
	[System.Serializable]
	public class TrainFirearmConfig
	{
		public bool isNeedConsumeBullet = false;// 是否需要消耗子弹
		public bool unlimitedMagazine = false;// 无限弹药
		public bool DontApplyFirearmConfig = false;// 不使用枪械配置
		public int magazineCapacity;// 单个弹夹容量
	}

}
