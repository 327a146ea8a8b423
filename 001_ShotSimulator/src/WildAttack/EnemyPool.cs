/*
 * Pools enemy objects in three lists keyed 1 to 3, each paired with one of three prefabs loaded
 * from Enemy/yellow. Init reads ProcessModule's public processDataDic, so the process table must
 * be loaded first. Each list is sized to the monster-id count of the entry whose key equals the
 * dictionary's count. GetGameObject(id) hands out the first inactive object for that id and
 * creates another when all are in use. RecycleAll deactivates the active children of the EnemyPool
 * object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WildAttack
{
    /// <summary>
    /// 对象池，用于生成敌人
    /// </summary>
    public class EnemyPool : Singleton<EnemyPool>, IObjectPool
    {
        /// <summary>
        /// Key k maps to prefab enemyPfbs[k-1]; an id outside 1 to 3 throws KeyNotFoundException in
        /// GetGameObject(int).
        /// </summary>
        private Dictionary<int, List<GameObject>> enemyObjs;
        private List<GameObject> enemyPfbs;
        private Transform poolTrans;

        public void Init()
        {
            poolTrans = GameObject.Find("EnemyPool").transform;
            enemyObjs = new Dictionary<int, List<GameObject>>();
            enemyObjs.Add(1, new List<GameObject>());
            enemyObjs.Add(2, new List<GameObject>());
            enemyObjs.Add(3, new List<GameObject>());

            enemyPfbs = new List<GameObject>();
            GameObject yellowDog1 = Resources.Load<GameObject>("Enemy/yellow/duyanguai_skin_jiandun");
            GameObject yellowDog2 = Resources.Load<GameObject>("Enemy/yellow/duyanguai_skin_fudun");
            GameObject yellowDog3 = Resources.Load<GameObject>("Enemy/yellow/duyanguai_skin_maodun");
            enemyPfbs.Add(yellowDog1);
            enemyPfbs.Add(yellowDog2);
            enemyPfbs.Add(yellowDog3);

            // Example: if processDataDic holds keys 1 to 4, this reads entry 4; if its monsterId
            // has 3 items, each of the three lists starts with 3 inactive copies. A missing key
            // throws here.
            for (int i = 0;i< Singleton<ProcessModule>.GetInstance().processDataDic[Singleton<ProcessModule>.GetInstance().processDataDic.Count].monsterId.Count; i++)
            {      
                GameObject yellowDog1Obj = GameObject.Instantiate(yellowDog1, poolTrans);
                yellowDog1Obj.SetActive(false);
                enemyObjs[1].Add(yellowDog1Obj);
            }
            for (int i = 0; i < Singleton<ProcessModule>.GetInstance().processDataDic[Singleton<ProcessModule>.GetInstance().processDataDic.Count].monsterId.Count; i++)
            {
                GameObject yellowDog2Obj = GameObject.Instantiate(yellowDog2, poolTrans);
                yellowDog2Obj.SetActive(false);
                enemyObjs[2].Add(yellowDog2Obj);
            }
            for (int i = 0; i < Singleton<ProcessModule>.GetInstance().processDataDic[Singleton<ProcessModule>.GetInstance().processDataDic.Count].monsterId.Count; i++)
            {
                GameObject yellowDog3Obj = GameObject.Instantiate(yellowDog3, poolTrans);
                yellowDog3Obj.SetActive(false);
                enemyObjs[3].Add(yellowDog3Obj);
            }
        }

        public GameObject GetGameObject()
        {
            return null;
        }

        public void RecycleAll()
        {
            for (int i = 0;i < poolTrans.childCount; i++)
            {
                if (poolTrans.GetChild(i).gameObject.activeSelf)
                {
                    poolTrans.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 如果对象池内容对应的list中有，则直接取出，否则生成新的，并将其加入对应的对象池list中
        /// </summary>
        public GameObject GetGameObject(int id)
        {
            // An object is treated as free while inactive in the hierarchy, so a caller claims it
            // by activating it.
            for(int i = 0;i < enemyObjs[id].Count; i++)
            {
                if (!enemyObjs[id][i].activeInHierarchy)
                {
                    return enemyObjs[id][i];
                }
            }
            // Creates a fresh copy from prefab index id-1 and keeps it in that id's list, so later
            // calls can reuse it.
            GameObject go = GameObject.Instantiate(enemyPfbs[id - 1]);
            enemyObjs[id].Add(go);
            return go;
        }
    }
}
