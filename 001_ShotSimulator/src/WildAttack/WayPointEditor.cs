/*
 * Loads "wayPoint.csv" through WayPointModule in a coroutine started in Awake, and when loading
 * finishes spawns a coloured TestWay marker for every point of every waypoint entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    public class WayPointEditor : MonoBehaviour
    {
        private void Awake()
        {
            StartCoroutine(Singleton<WayPointModule>.GetInstance().LoadCSV("wayPoint.csv", () =>
             {
                 CreateWayPoint();
             }));
        }
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
        public void CreateWayPoint()
        {
            // Reads the first point of the first entry in spawn groups 1 to 3 at height 35, so
            // each of those groups needs at least one entry with a point.
            Vector3[] startPos = new Vector3[3];
            for (int i = 0; i < startPos.Length; i++)
            {
                Vector2 pos = Singleton<WayPointModule>.GetInstance().GetDataByGroup(i + 1)[0].wayPoint[0];
                startPos[i] = new Vector3(pos.x, 35, pos.y);
            }
            Dictionary<int, WayPointData> wayPointDic = Singleton<WayPointModule>.GetInstance().GetWayPointDic();
            // Entries are read by keys 1 to Count, so the keys must run from 1 with no gap or the
            // lookup throws.
            for (int i = 0; i < wayPointDic.Count; i++)
            {
                Color color;
                // Spawn group 1 is red, 2 is blue, 3 is green, and any other group is yellow.
                if (wayPointDic[i + 1].spawnGroup == 1)
                {
                    color = Color.red;
                }
                else if (wayPointDic[i + 1].spawnGroup == 2)
                {
                    color = Color.blue;
                }
                else if (wayPointDic[i + 1].spawnGroup == 3)
                {
                    color = Color.green;
                }
                else
                {
                    color = Color.yellow;
                }
                for (int k = 0; k < wayPointDic[i + 1].wayPoint.Count; k++)
                {

                    // Each point gets its own "WayPoint" prefab instance with a TestWay component
                    // added at runtime.
                    GameObject go = Instantiate<GameObject>(Resources.Load<GameObject>("WayPoint"));
                    go.AddComponent<TestWay>().Init(i, k, wayPointDic[i + 1].wayPoint[k], color);
                }
            }
        }
    }
}
