/*
 * Loads the stage-property CSV into StagePropertyData records keyed by the first column, using the
 * same fetch, copy, parse and callback sequence as the other modules. Empty numeric cells become
 * zero. stagePropDataDic is public, and GetData returns a default record for unknown ids or before
 * loading.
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
    public class StagePropertyModule : Singleton<StagePropertyModule>, IModule
    {
        public Dictionary<int, StagePropertyData> stagePropDataDic;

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
            stagePropDataDic = new Dictionary<int, StagePropertyData>();
            for(int i = 1;i < lineArr.Length; i++)
            {
                string[] wordArr = lineArr[i].Split(',');
                // Column 1 is skipped. Columns 2 to 6 each fall back to 0 when empty; moderate is
                // parsed as float while the rest are ints, so a value like "1.5" in the cd column
                // throws FormatException.
                StagePropertyData data = new StagePropertyData()
                {
                    atk = wordArr[2] == "" ? 0 : int.Parse(wordArr[2]),
                    radius = wordArr[3] == "" ? 0 : int.Parse(wordArr[3]),
                    moderate = wordArr[4] == "" ? 0 : float.Parse(wordArr[4]),
                    cd = wordArr[5] == "" ? 0 : int.Parse(wordArr[5]),
                    score = wordArr[6] == "" ? 0 : int.Parse(wordArr[6]),
                };
                // If two rows share an id, the later row wins.
                stagePropDataDic[int.Parse(wordArr[0])] = data;
            }
        }

        public StagePropertyData GetData(int id)
        {
            StagePropertyData data = new StagePropertyData();
            if(stagePropDataDic != null && stagePropDataDic.ContainsKey(id))
            {
                data = stagePropDataDic[id];
            }
            return data;
        }
    }
}
