/*
 * Loads a global key/value CSV and serves its values as floats, number pairs or raw RGB strings.
 * LoadCSV waits 0.2 seconds and fetches the file from streaming assets. It then writes the file to
 * persistent data, reads it back through CSVUtils, fills the dictionary and finally runs the
 * callback. Until that has happened, GetData returns -1, and the other two getters throw.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


namespace WildAttack
{
    public class GameModule : Singleton<GameModule>, IModule
    {
        /// <summary>
        /// Maps the first CSV column to the second; a later row with the same key overwrites an
        /// earlier one.
        /// </summary>
        private Dictionary<string, string> globalDataDic;

        public void SaveData(string[] lineArr)
        {
            globalDataDic = new Dictionary<string, string>();

            // Starting at 1 skips the header row.
            for (int i = 1;i < lineArr.Length; i++)
            {
                string[] wordArr = lineArr[i].Split(',');
                // Only the first two columns are kept; a row without a comma throws
                // IndexOutOfRangeException.
                globalDataDic[wordArr[0]] = wordArr[1];
            }
        }

        public IEnumerator LoadCSV(string fileName, Action callback)
        {
            yield return new WaitForSeconds(0.2f);
            string path = CSVUtils.GetStreamingAssetPath() + "/" + fileName;
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            // SaveData parses the copy written here, not the downloaded text directly.
            File.WriteAllText(Application.persistentDataPath + "/" + fileName, www.downloadHandler.text, Encoding.GetEncoding("utf-8"));
            www.Dispose();
            SaveData(CSVUtils.GetInstance().LoadFile(Application.persistentDataPath, fileName));
            callback();
        }

        /// <summary>
        /// Returns -1 for unloaded data, a missing key, the key startMonsterXZ and any key
        /// containing RGB, so a stored value of -1 cannot be told apart from these cases.
        /// </summary>
        public float GetData(string key)
        {
            if (globalDataDic == null)
            {
                return -1;
            }
            if (globalDataDic.ContainsKey(key))
            {
                if(key == "startMonsterXZ")
                {
                    return -1;
                }
                if (key.Contains("RGB"))
                {
                    return -1;
                }
                return float.Parse(globalDataDic[key]);
            }
            return -1;
        }

        /// <summary>
        /// Example: a value "3|5" gives (3, 5), and a value without '|' gives Vector2.zero.
        /// </summary>
        public Vector2 GetDoubleParams(string key)
        {
            if(globalDataDic.ContainsKey(key) && globalDataDic[key].Contains("|"))
            {
                string[] numArr = globalDataDic[key].Split('|');
                return new Vector2(float.Parse(numArr[0]), float.Parse(numArr[1]));
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Returns the stored text only for keys containing RGB; any other key gives an empty
        /// string.
        /// </summary>
        public string GetRGB(string key)
        {
            if (globalDataDic.ContainsKey(key)&&key.Contains("RGB"))
            {
                return globalDataDic[key];
            }
            return "";
        }
    }
}
