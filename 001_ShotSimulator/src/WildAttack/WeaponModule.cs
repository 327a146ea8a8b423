/*
 * Loads the weapon CSV into WeaponData records (attack, cooldown and attack animation name) keyed
 * by the first column. It uses the same fetch, copy, parse and callback sequence as the other
 * modules. GetData returns a default record for unknown ids or before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;
using UnityEngine;

namespace WildAttack
{
    public class WeaponModule : Singleton<WeaponModule>, IModule
    {
        private Dictionary<int, WeaponData> weaponDataDic;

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
            weaponDataDic = new Dictionary<int, WeaponData>();
            for(int i = 1;i < lineArr.Length; i++)
            {
                string[] wordArr = lineArr[i].Split(',');
                // Column 1 is skipped, and atk and cd must be integers: an empty cell throws,
                // whereas StagePropertyModule maps empty cells to 0.
                WeaponData data = new WeaponData
                {
                    atk = int.Parse(wordArr[2]),
                    cd = int.Parse(wordArr[3]),
                    atkAnim = wordArr[4]
                };

                // If two rows share an id, the later row wins.
                weaponDataDic[int.Parse(wordArr[0])] = data;
            }
        }

        public WeaponData GetData(int id)
        {
            // A fresh default record stands in for a missing id, giving zero atk and cd and a null
            // atkAnim.
            WeaponData data = new WeaponData();
            if(weaponDataDic != null && weaponDataDic.ContainsKey(id))
            {
                data = weaponDataDic[id];
            }
            return data;
        }
    }
}
