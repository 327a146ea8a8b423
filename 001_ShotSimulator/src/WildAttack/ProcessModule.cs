/*
 * Loads the process CSV into ProcessData records keyed by id, each holding monster ids,
 * per-monster weight lists and refresh times. Loading follows the same fetch, copy, parse and
 * callback sequence as the other modules. SaveData rebuilds quoted cells that the comma split
 * broke apart by tracking column offsets. processDataDic is public and is read directly by
 * EnemyPool.Init, so it must be loaded before the pools are built.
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
    /// <summary>
    /// 流程配置表，目前内容：
    /// 怪物权重列表，每个怪物生成时间列表
    /// </summary>
    public class ProcessModule : Singleton<ProcessModule>, IModule
    {
        // 玩家关卡进程
        public Dictionary<int, ProcessData> processDataDic;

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
            processDataDic = new Dictionary<int, ProcessData>();
            for(int i = 1;i < lineArr.Length; i++)
            {
                string[] wordArr = lineArr[i].Split(',');

                List<int> monsterId = new List<int>();
                // Column 2 lists monster ids separated by '|'; for example, "1|2|3" gives [1, 2,
                // 3].
                string[] mArr = wordArr[2].Split('|');
                
                for(int m = 0; m < mArr.Length; m++)
                {
                    monsterId.Add(int.Parse(mArr[m]));
                }

                List<List<int>> weight = new List<List<int>>();
                // With a single monster, the weight cell is unquoted and fills column 3 alone.
                if (mArr.Length == 1)
                {
                    string[]  weigths = wordArr[3].Split('|');
                    List<int> thisWeight = new List<int>();
                    foreach(string weig in weigths)
                    {
                        thisWeight.Add(int.Parse(weig));
                    }
                    weight.Add(thisWeight);
                }
                else 
                {
                    // With n monsters, the quoted weight cell spans columns 3 to 3+n-1: the first
                    // part carries the opening quote and the last the closing one. Example for
                    // n=3: "\"10|20", "30|40", "50|60\"" give [[10,20],[30,40],[50,60]].
                    for (int k = 0;k < monsterId.Count; k++ )
                    {
                        List<int> thisWeight = new List<int>();
                        string[] thisWeightArr;
                        if(k == 0)
                        {
                            thisWeightArr = wordArr[k + 3].Split('"')[1].Split('|');
                        }else if(k == monsterId.Count - 1)
                        {
                            thisWeightArr = wordArr[k + 3].Split('"')[0].Split('|');
                        }
                        else
                        {
                            thisWeightArr = wordArr[k + 3].Split('|');
                        }
                        foreach(string weig in thisWeightArr)
                        {
                            thisWeight.Add(int.Parse(weig));
                        }
                        weight.Add(thisWeight);
                    }
                }
                List<float> refreshTime = new List<float>();
                // Refresh times sit right after the weight columns, at 3+n; with one monster that
                // is column 4.
                string[] rArr = wordArr[3 + monsterId.Count].Split('|');
                for (int r = 0; r < rArr.Length; r++)
                {
                    refreshTime.Add(float.Parse(rArr[r]));
                }

                ProcessData data = new ProcessData()
                {
                    id = int.Parse(wordArr[0]),
                    monsterId = monsterId,
                    weight = weight,
                    refreshTime = refreshTime
                };

                processDataDic[int.Parse(wordArr[0])] = data;
            }
        }

        public ProcessData GetData(int id)
        {
            ProcessData data = new ProcessData();
            // With no null check, calling this before loading throws; an unknown id gives a
            // default ProcessData.
            if(processDataDic.ContainsKey(id))
            {
                data = processDataDic[id];
            }
            return data;
        }
    }
}
