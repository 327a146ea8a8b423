/*
 * Loads the monster CSV into MonsterData records keyed by the first column. It uses the same
 * sequence as the other modules: fetch, copy to persistent data, parse, then run the callback.
 * Each row yields a three-item weapon-weight list, a count and a speed. GetData returns a default
 * MonsterData for unknown ids or before loading.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;
using UnityEngine;
using System;

namespace WildAttack
{
    /// <summary>
    /// 怪物情况配置表，目前内容：
    /// 怪物id，怪物权重列表，怪物上不封顶限制数量，怪物走速
    /// </summary>
    public class MonsterModule : Singleton<MonsterModule>, IModule
    {
        private Dictionary<int, MonsterData> monsterDataDic;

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
            monsterDataDic = new Dictionary<int, MonsterData>();
            for(int i = 1;i < lineArr.Length; i++)
            {
                string[] strArr = lineArr[i].Split(',');
                List<int> mList = new List<int>();
                // The quoted weight cell contains commas, so splitting the line by ',' spreads it
                // over columns 2 to 4. The quote is cut from the first and last part, and the
                // number after '|' in each part is kept. Example: "\"1|30", "2|50", "3|20\"" give
                // [30, 50, 20].
                mList.Add(int.Parse(strArr[2].Split('"')[1].Split('|')[1]));
                mList.Add(int.Parse(strArr[3].Split('|')[1]));
                mList.Add(int.Parse(strArr[4].Split('"')[0].Split('|')[1]));
                // num and speed are read from columns 5 and 6 only because the weight cell spans
                // exactly three columns.
                MonsterData data = new MonsterData
                {
                    weponWeight = mList,
                    num = int.Parse(strArr[5]),
                    speed= int.Parse(strArr[6]),
                };
                monsterDataDic[int.Parse(strArr[0])] = data;
            }
        }

        public MonsterData GetData(int id)
        {
            // A fresh default record is returned when the id is absent, so callers get zeroed
            // fields and a null weight list rather than an exception.
            MonsterData data = new MonsterData();
            if (monsterDataDic != null && monsterDataDic.ContainsKey(id))
            {
                data = monsterDataDic[id];
            }
            return data;
        }
    }
}
