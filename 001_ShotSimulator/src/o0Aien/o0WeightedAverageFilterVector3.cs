using System.Collections.Generic;
using UnityEngine;

namespace o0Aien
{
    /// <summary>
    /// Weighted moving average over the last Count samples: the newest weighs Count, the oldest 1.
    /// With Count 1 each sample passes through unchanged.
    /// </summary>
    public class o0WeightedAverageFilterVector3
    {
        private readonly int Count;
        private readonly List<Vector3> Samples = new List<Vector3>();

        public o0WeightedAverageFilterVector3(int count)
        {
            Count = count;
        }

        public Vector3 Update(Vector3 measuredValue)
        {
            Samples.Add(measuredValue);
            if (Samples.Count > Count)
            {
                Samples.RemoveAt(0);
            }
            Vector3 sum = Vector3.zero;
            float weights = 0;
            for (int i = 0; i < Samples.Count; i++)
            {
                sum += Samples[i] * (i + 1);
                weights += i + 1;
            }
            return sum / weights;
        }
    }
}
