/*
 * Serializable gun record holding name, bullet-consumption and unlimited-magazine flags, magazine
 * size and total ammunition, with no logic of its own.
 */
using BaseData;
using System;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	// 枪械数据
	[Serializable]
	public class BaseGunInfo
	{
		public string gunName;// 枪械名称
		public bool isNeedConsumeBullet;// 是否需要消耗子弹
		public bool unlimitedMagazine;// 无限弹夹
		public int magazineCapacity;// 单个弹夹容量
		public int totalBulletNums;// 总弹药量
	}
}
