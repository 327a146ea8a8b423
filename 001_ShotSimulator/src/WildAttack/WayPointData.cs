/*
 * Struct grouping an id, spawn group and weight with a list of Vector2 waypoints.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    public struct WayPointData
    {
        //id
        public int id;
        //刷新组
        public int spawnGroup;
        //权重值
        public int weight;
        //所有路点
        public List<Vector2> wayPoint;
    }
}
