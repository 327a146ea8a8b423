/*
 * Picks a one-based id at random with chance in proportion to each list entry's weight, so heavier
 * entries come up more often.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    public class WeightRandomUtils : Singleton<WeightRandomUtils>
    {
        /// <summary>
        /// 根据权值算法概率返回id 例如：（10 ， 90）与（90，10）的效果完全不同 权值大的容易出现
        /// </summary>
        /// <param name="weightList"></param>
        /// <returns></returns>
        public int GetRandomId(List<int> weightList)
        {
            // Unity's integer Range excludes its upper bound, so Value runs from 0 to the total
            // inclusive.
            int Value = UnityEngine.Random.Range(0, GetTotalWeight(weightList) + 1);
            int m = 0;
            for (int i = 0; i < weightList.Count; i++)
            {
                m = m + weightList[i];
                // With weights (10, 90) the total is 100: values 0 to 10 return 1 (11 of 101
                // outcomes) and 11 to 100 return 2.
                if (Value <= m)
                {
                    return i + 1;
                }
            }
            // Reached when the list is empty, since the total and Value are then both 0 and the
            // loop never runs.
            return -1;
        }
        private int GetTotalWeight(List<int> weightList)
        {
            int l_totalweight = 0;
            foreach (var weight in weightList)
            {
                l_totalweight = l_totalweight + weight;
            }
            return l_totalweight;
        }
    }

}
