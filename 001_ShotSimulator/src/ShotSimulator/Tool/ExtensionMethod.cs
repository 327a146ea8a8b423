/*
 * Extension helpers on Unity types. They truncate a Vector3 to integers, collect world positions
 * from a list of components, and shuffle any IList in place using UnityEngine.Random.
 */
using System.Collections.Generic;
using ShotSimulator.Tool;
using UnityEngine;
using Random= UnityEngine.Random;

namespace ShotSimulator.Tool
{
    /// <summary>
    /// 拓展函数
    /// </summary>
    public static class ExtensionMethod
    {
        /// <summary>
        /// Vector3转Vector3Int
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Vector3Int ToVector3Int(this Vector3 value)
        {
            // Casting truncates toward zero, so (1.7, -1.7, 2.0) becomes (1, -1, 2).
            return new Vector3Int((int)value.x, (int)value.y, (int)value.z);
        }
        
        public static List<Vector3> GetGameObjectWorldPosition<T>(this List<T> objs) where T : MonoBehaviour
        {
            List<Vector3> vector3s = new List<Vector3>();
            for (int i = 0; i < objs.Count; i++)
            {
                // Positions are read once, in list order; the returned list does not follow later
                // moves.
                vector3s.Add(objs[i].transform.position);
            }
            return vector3s;
        }
        
        /// <summary>
        /// 扩展方法，用于洗牌算法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        public static void FisherYatesShuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            // Walks from the last index down to 1 and swaps each slot with a random slot at or
            // before it. Integer Random.Range leaves out its upper bound, so n + 1 lets k equal n.
            // Lists of 0 or 1 items come back unchanged.
            while (n > 1)
            {
                n--;
                int k = Random.Range(0,n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
