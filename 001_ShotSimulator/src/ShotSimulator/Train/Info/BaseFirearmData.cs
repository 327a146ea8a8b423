/*
 * Per-device firearm asset; TrainTaskLoader loads every one and selects the first whose
 * firearmDeviceType equals the current device.
 */
using BaseData;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	[CreateAssetMenu(fileName = "FirearmData", menuName = "ShotSimulator/ScriptableObject/枪数据")]
	public class BaseFirearmData : ScriptableObject
	{
		public string gunName;

		public FirearmDeviceType firearmDeviceType;

		public int magazineCapacity;

		public bool needChambered;

		// 是否允许按住鼠标进行连续射击
		public bool continuousFire;
	}
}
