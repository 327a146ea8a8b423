/*
 * Describes one training task as an asset: its type, finish rule, firearm config, metrics, scene,
 * cursor and per-difficulty data. The difficulty and score lists are meant to hold one entry per
 * DifficultyType. Subclasses override the two Config methods to clear a list and refill it with
 * their own entry type, and the Get methods later look an entry up by difficulty.
 */
using BaseData;
using System.Collections.Generic;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
	[System.Serializable]
	public class TrainTaskDetail
	{
		public string nameID;
		public string detailID;
		public string iconAssetPath;
		public Sprite showTexAssetPath;
	}
	
	public class BaseTrainInfo:ScriptableObject
	{
		public TrainType trainType;// 训练类型
		public TrainTaskType trainTaskType;// 训练任务
		public TrainTaskDetail detail;
		public string trainHandleClassName;// 处理指标生成数据类类名
		public TrainTaskFinishType finishType;// 任务结束类型
		public int maxNumber;// 射击目标数量/总时长
		public TrainFirearmConfig m_TrainFirearmConfig;
		public List<MetricsInfo> metrics = new List<MetricsInfo>();// 训练指标
		
		public int duration;// 训练进行时长
		public string environmentScene;// 三维环境
		public bool bgm;// 背景音乐
		public CursorType cursorType;


		/// <summary>
		/// SerializeReference makes Unity keep each entry's concrete subclass and its extra fields
		/// inside these base-typed lists.
		/// </summary>
		[SerializeReference]
		public List<BaseDifficultyData> difficultyDatas = new List<BaseDifficultyData>();

		[SerializeReference]
		public List<BaseScoreData> scoreDatas = new List<BaseScoreData>();

		// 配置初始难度数据
		public virtual void ConfigDifficultyData()
		{
			difficultyDatas.Clear();
		}

		// 配置初始得分数据
		public virtual void ConfigScoreData()
		{
			scoreDatas.Clear();
		}

		/// <summary>
		/// Adds three fresh T entries, for Standard, Advance and Professional; overrides clear the
		/// list first, so running the menu item again doesn't duplicate them.
		/// </summary>
		protected void AddDifficultyData<T>() where T : BaseDifficultyData,new()
		{
			difficultyDatas.Add(new T() { difficultyType = DifficultyType.Standard });
			difficultyDatas.Add(new T() { difficultyType = DifficultyType.Advance });
			difficultyDatas.Add(new T() { difficultyType = DifficultyType.Professional });
		}

		protected void AddScoreData<T>() where T : BaseScoreData, new()
		{
			scoreDatas.Add(new T() { difficultyType = DifficultyType.Standard });
			scoreDatas.Add(new T() { difficultyType = DifficultyType.Advance });
			scoreDatas.Add(new T() { difficultyType = DifficultyType.Professional });
		}

		/// <summary>
		/// Scans the whole list, so a repeated difficulty returns its last match; yields null when
		/// nothing matches or the entry isn't a T, since 'as' gives null on a type mismatch.
		/// </summary>
		public T GetDifficultyData<T>(DifficultyType type) where T: BaseDifficultyData
		{
			T data = null;
			for (int i = 0; i < difficultyDatas.Count; i++)
			{
				if (difficultyDatas[i].difficultyType == type)
				{
					data = difficultyDatas[i] as T;
				}
			}
			return data;
		}

		public T GetScoreData<T>(DifficultyType type) where T : BaseScoreData
		{
			T data = null;
			for (int i = 0; i < scoreDatas.Count; i++)
			{
				if (scoreDatas[i].difficultyType == type)
				{
					data = scoreDatas[i] as T;
				}
			}
			return data;
		}
	}
}
