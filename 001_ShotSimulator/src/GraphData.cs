/*
 * Maps a value onto 0..1 across stage thresholds, with each span between neighbouring thresholds
 * weighing an equal share.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;

[System.Serializable]
public struct GraphData
{
    public string _desc;
    public List<float> StageValues;
    public float _value;

    public float Rate => CalculateRate();

    public GraphData(string desc, float value, List<float> stageValues)
    {
        _desc = desc;
        _value = value;
        StageValues = stageValues;
    }

    private float CalculateRate()
    {
        if (StageValues == null || StageValues.Count < 2)
        {
            return 0;
        }
        if (float.IsNaN(_value) || float.IsInfinity(_value))
        {
            return 0;
        }
        float result = 0;
        // With stages 0, 10, 20, each span weighs 0.5, so a value of 15 gives 1*0.5 + 0.5*0.5 =
        // 0.75. InverseLerp clamps, so values beyond the ends give 0 or 1.
        float perStageRate = 1f / (StageValues.Count - 1);
        for (int i = 0; i < StageValues.Count-1; i++)
        {
            result += Mathf.InverseLerp(StageValues[i], StageValues[i + 1], _value) * perStageRate;
        }

        return result;
    }
}
