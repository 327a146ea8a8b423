/*
 * Loads the way-point CSV into WayPointData records (id, spawn group, weight and a list of 2D
 * points) keyed by id. It uses the same fetch, copy, parse and callback sequence as the other
 * modules. GetData looks up one path, GetDataByGroup collects the paths of a spawn group, and
 * GetWayPointDic exposes the dictionary itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace WildAttack
{
    public class WayPointModule : Singleton<WayPointModule>, IModule
    {
        Dictionary<int, WayPointData> wayPointDataDic;

        public IEnumerator LoadCSV(string fileName, Action callback)
        {
            string path = CSVUtils.GetStreamingAssetPath() + "/" + fileName;
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            File.WriteAllText(Application.persistentDataPath + "/" + fileName, www.downloadHandler.text, Encoding.GetEncoding("utf-8"));
            www.Dispose();
            SaveData(CSVUtils.GetInstance().LoadFile(Application.persistentDataPath, fileName));
            callback();
        }

        public void SaveData(string[] lineArr)
        {
            wayPointDataDic = new Dictionary<int, WayPointData>();
            for(int i = 1;i < lineArr.Length; i++)
            {
                string[] strArr = lineArr[i].Split(',');
                List<Vector2> pointList = new List<Vector2>();
                // Points start at column 3; their quoted cell contains commas, so it spreads
                // across the remaining columns, each part holding "x|y". Example: "\"0|0", "5|2",
                // "10|4\"" give (0,0), (5,2) and (10,4).
                for(int j = 3;j < strArr.Length; j++)
                {
                    Vector2 point;
                    // With a single point, column 3 is also the last; this branch still takes the
                    // text after the opening quote and parses its first two '|' parts.
                    if (j == 3)
                    {
                        string[] pArr = strArr[j].Split('"')[1].Split('|');
                        point = new Vector2(float.Parse(pArr[0]), float.Parse(pArr[1]));
                    }
                    else if(j == strArr.Length - 1)
                    {
                        string[] pArr = strArr[j].Split('"')[0].Split('|');
                        point = new Vector2(float.Parse(pArr[0]), float.Parse(pArr[1]));
                    }
                    else
                    {
                        string[] pArr = strArr[j].Split('|');
                        point = new Vector2(float.Parse(pArr[0]), float.Parse(pArr[1]));
                    }
                    pointList.Add(point);
                }
                WayPointData data = new WayPointData
                {
                   id = int.Parse(strArr[0]),
                   spawnGroup = int.Parse(strArr[1]),
                   weight = int.Parse(strArr[2]),
                   wayPoint = pointList
                };
                // Keyed by the parsed id, so a later row with the same id replaces an earlier one.
                wayPointDataDic[data.id] = data;
            }
        }

        public WayPointData GetData(int id)
        {
            WayPointData data = new WayPointData();
            // wayPointDataDic is not null-checked, so calling this before loading throws; an
            // unknown id gives a default WayPointData.
            if(wayPointDataDic.ContainsKey(id))
            {
                data = wayPointDataDic[id];
            }
            return data;
        }

        public List<WayPointData> GetDataByGroup(int spawnGroup)
        {
            List<WayPointData> tmpList = new List<WayPointData>();
            // Matches are returned in the dictionary's enumeration order; a group with no paths
            // gives an empty list.
            foreach (var item in wayPointDataDic)
            {
                if(item.Value.spawnGroup== spawnGroup)
                {
                    tmpList.Add(item.Value);
                }
            }
            if(tmpList != null)
            {
                return tmpList;
            }
            else
            {
                return null;
            }
        }

        public Dictionary<int, WayPointData> GetWayPointDic()
        {
            // Returns the live dictionary, so changes made by a caller affect later lookups.
            return wayPointDataDic;
        }
    }
}
