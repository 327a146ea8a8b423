/*
 * Keeps balloon objects in six per-type lists. Init fills each list with five inactive copies of
 * the matching StageProperty/balloon_N prefab, parented under the BalloonPool scene object.
 * Callers take a balloon from GetGameObject or GetRedBalloon and show it by activating it. A
 * balloon counts as free again once it is inactive, so RecycleAll hands every balloon back at once
 * by deactivating the pool's active children. Init must run before any getter, because the lists
 * and the parent transform are created only there.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WildAttack
{
    /// <summary>
    /// 对象池，用于生成气球
    /// </summary>
    public class BalloonPool : Singleton<BalloonPool>, IObjectPool
    {
        /// <summary>
        /// Outer index i-1 holds the copies of prefab balloon_i, so index 2 holds the balloon_3
        /// copies.
        /// </summary>
        private List<List<GameObject>> balloonObjs;
        private Transform poolTrans;

        public void Init()
        {
            poolTrans = GameObject.Find("BalloonPool").transform;

            balloonObjs = new List<List<GameObject>>();
            for(int i = 1; i <= 6; i++){
                List<GameObject> thisList = new List<GameObject>();
                for(int j = 0;j < 5; j++){
                    GameObject obj= GameObject.Instantiate(Resources.Load<GameObject>(string.Format("StageProperty/balloon_{0}", i)), poolTrans);
                    obj.AddComponent<Balloon>();
                    obj.SetActive(false);
                    thisList.Add(obj);
                }
                balloonObjs.Add(thisList);
            }
           
        }

        public GameObject GetGameObject()
        {
            // Random.Range with integer arguments excludes the upper bound, so this picks one of
            // the indices 0 to 5.
            var tmpList = balloonObjs[Random.Range(0, 6)];
            for(int i = 0;i < tmpList.Count; i++)
            {
                // A balloon is free while inactive in the hierarchy; the caller claims it by
                // activating it.
                if (!tmpList[i].activeInHierarchy)
                {
                    return tmpList[i];
                }
            }
            // When no inactive member is found, a type from 1 to 6 is drawn and a new copy of it
            // is appended to that type's list, so the pool grows by one.
            var index = Random.Range(1, 7);
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(string.Format("StageProperty/balloon_{0}", index)), poolTrans);
            go.AddComponent<Balloon>();
            balloonObjs[index - 1].Add(go);
            return go;
        }

        //回收所有气球
        public void RecycleAll()
        {
            for (int i = 0; i < poolTrans.childCount; i++)
            {
                if (poolTrans.GetChild(i).gameObject.activeSelf)
                {
                    // The rotation is reset so that a reused balloon starts unrotated.
                    poolTrans.GetChild(i).transform.eulerAngles = Vector3.zero;
                    poolTrans.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Reads only the third list, which holds the balloon_3 copies; it returns the first
        /// inactive one or grows that list by one.
        /// </summary>
        public GameObject GetRedBalloon()
        {
            var tmpList = balloonObjs[2];
            for(int i = 0;i < tmpList.Count; i++)
            {
                if (!tmpList[i].activeInHierarchy)
                {
                    return tmpList[i];
                }
            }
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("StageProperty/balloon_3"), poolTrans);
            go.AddComponent<Balloon>();
            balloonObjs[2].Add(go);
            return go;
        }
    }
}
