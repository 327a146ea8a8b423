/*
 * Holds training metrics. A config asset maps each MetricsType to a name ID and a value type.
 * TrainResultData builds one MetricsData per type listed in a MetricsInfo list, taking the name ID
 * and value type from the config held by TrainTaskLoader. Values are then written with
 * SetMetricsDataValue, read with GetMetrics and set back to zero with ResetMetricsDataValue.
 */
using System;
using System.Collections.Generic;
using ShotSimulator;
using ShotSimulator.Train;
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    public class MetricsData
    {
        public string typeNameID;//指标名ID
        
        public double value;//该项指标的数值 
        /// <summary>
        /// The same list instance as the MetricsInfo it was built from, so a change to one shows in
        /// the other.
        /// </summary>
        public List<float> StageValues;

        public ValueType valueType;
    }

    //每个指标类型的数据信息
    [Serializable]
    public class MetricsInfo
    {
        public MetricsType Type;//指标类型
        public List<float> StageValues;//指标在每段时间内的数值 
    }

    [Serializable]
    public class MetricsTypeInfo
    {
        public MetricsType type;
        public string nameID;
        public ValueType valueType;
    }
    //指标类型配置
    [CreateAssetMenu(fileName = "指标类型表", menuName = "ShotSimulator/ScriptableObject/数据/指标类型表")]
    public class MetricsTypeConfig : ScriptableObject
    {
        [SerializeField] private List<MetricsTypeInfo> metrics = new List<MetricsTypeInfo>();

        /// <summary>
        /// Adds one row per MetricsType value, with an empty name and a default value type, so a
        /// new asset lists every type; when a saved asset loads, Unity's serialized list replaces
        /// these rows.
        /// </summary>
        public MetricsTypeConfig()
        {
            foreach (var type in Enum.GetValues(typeof(MetricsType)))
            {
                metrics.Add(new MetricsTypeInfo(){type = (MetricsType)type});
            }
        }
        
        public string GetMetricsTypeNameID(MetricsType type)
        {
            string nameId = string.Empty;
            // Scans the whole list, so with duplicate rows the last match wins; a type with no row
            // gives an empty string.
            for (int i = 0; i < metrics.Count; i++)
            {
                if (metrics[i].type == type)
                {
                    nameId = metrics[i].nameID;
                }
            }

            return nameId;
        }

        public ValueType GetValueTypeByMetricsType(MetricsType type)
        {
            // Stops at the first match, unlike the name lookup; a type with no row gives
            // ValueType.Default.
            for (int i = 0;i < metrics.Count;i ++)
            {
                if (metrics[i].type == type)
                {
                    return metrics[i].valueType;
                }
            }

            return ValueType.Default;
        }
    }
    //训练结果数据
    public class TrainResultData
    {
        public Dictionary<MetricsType , MetricsData> metricsDic = new Dictionary<MetricsType, MetricsData>();//指标和对应的数据

        public TrainResultData(List<MetricsInfo> info)
        {
            InitTrainResultData(info);
        }
        //初始化指标数据
        private void InitTrainResultData(List<MetricsInfo> metricsInfo)
        {
            // Clearing first means the dictionary holds only the types in this list.
            metricsDic.Clear();
            // Both lookups below go through TrainTaskLoader's config, which must already be
            // loaded.
            for (int i=0;i<metricsInfo.Count;i++)
            {
                // Only the first entry for each type is kept; later duplicates are skipped.
                if (!metricsDic.ContainsKey(metricsInfo[i].Type))//先判断字典中是否存在该键
                {
                    //将<指标类型，指标数据>加入到Dic中
                    MetricsData metricsData = new MetricsData()
                    {
                        typeNameID = TrainTaskLoader.GetInstance().m_MetricsTypeConfig.GetMetricsTypeNameID(metricsInfo[i].Type),
                        valueType = TrainTaskLoader.GetInstance().m_MetricsTypeConfig.GetValueTypeByMetricsType(metricsInfo[i].Type),
                        StageValues = metricsInfo[i].StageValues
                    };
                    
                    metricsDic.Add(metricsInfo[i].Type, metricsData);
                }
            }
        }
        //设置某个指标的数据
        public bool SetMetricsDataValue(MetricsType type,double value)
        {
            // Returns false and changes nothing for a type that was not in the list given at
            // construction.
            if(metricsDic.TryGetValue(type,out MetricsData data))
            {
                data.value = value;
                return true;
            }
            return false;
        }
        //获取某个指标的数据
        public MetricsData GetMetrics(MetricsType type)
        {
            // Returns null for such a type, so callers need a null check.
            if(metricsDic.TryGetValue(type, out MetricsData data))
            {
                return data;
            }
            return null;
        }
        /// <summary>
        /// 重置指标数据
        /// </summary>
        public void ResetMetricsDataValue()
        {
            // Only value goes back to zero; stage values, name IDs and value types stay.
            foreach (MetricsData metricsData in metricsDic.Values)
            {
                metricsData.value = 0;
            }
        }
    }
}
