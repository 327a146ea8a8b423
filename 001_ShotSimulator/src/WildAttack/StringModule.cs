/*
 * Loads localized text keyed by the first CSV column, with Chinese, English and Japanese in the
 * next three columns. GetData picks the column that matches GameMananger's current Language on
 * each call. A missing key or any other language gives an empty string.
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
    public class StringModule : Singleton<StringModule>, IModule
    {
        private Dictionary<string, StringData> stringDataDic;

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
            stringDataDic = new Dictionary<string, StringData>();
            for(int i = 1;i < lineArr.Length; i++)
            {
                // This is a plain comma split, so a text containing a comma shifts the following
                // columns.
                string[] line = lineArr[i].Split(',');
                StringData data = new StringData()
                {
                    CH = line[1],
                    EN = line[2],
                    JP = line[3]
                };
                stringDataDic[line[0]] = data;
            }
        }

        /// <summary>
        /// stringDataDic is not null-checked, so calling this before loading throws.
        /// </summary>
        public string GetData(string key)
        {
            if(stringDataDic.ContainsKey(key))
            {
                // Language is read on every call, so a language change affects the next lookup
                // without reloading.
                if (Singleton<GameMananger>.GetInstance().Language == LanguageType.CH)
                {
                    return stringDataDic[key].CH;
                }
                else if(Singleton<GameMananger>.GetInstance().Language == LanguageType.EN)
                {
                    return stringDataDic[key].EN;
                }
                else if (Singleton<GameMananger>.GetInstance().Language == LanguageType.JP)
                {
                    return stringDataDic[key].JP;
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
            
        }

    }
}
