/*
 * Pools the floating text objects that show points gained. Init creates ten inactive copies of
 * UI/TextFlotage, each with a Flotage component, under the first child of FlotageRoot.
 * GetGameObject returns the first inactive copy or appends a new one. RecycleAll deactivates the
 * active children of that parent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WildAttack
{
    /// <summary>
    /// 对象池，用于显示积分获得
    /// </summary>
    public class FlotagePool : Singleton<FlotagePool>, IObjectPool
    {

        private GameObject flotagePfb;
        private List<GameObject> flotageObjs;
        private Transform poolTrans;

        public void Init()
        {
            // The parent is FlotageRoot's first child, so this throws if FlotageRoot has no
            // children when Init runs.
            poolTrans = GameObject.Find("FlotageRoot").transform.GetChild(0);


            flotageObjs = new List<GameObject>();
            flotagePfb = Resources.Load<GameObject>("UI/TextFlotage"); ;
            for (int i = 0; i < 10; i++)
            {
                GameObject obj = GameObject.Instantiate(flotagePfb, poolTrans);

                obj.AddComponent<Flotage>();
                obj.SetActive(false);
                flotageObjs.Add(obj);
            }

        }

        public GameObject GetGameObject()
        {

            // Copies are reused in list order; a copy is free while inactive in the hierarchy.
            for(int i = 0;i < flotageObjs.Count; i++)
            {
                if (!flotageObjs[i].activeInHierarchy)
                {
                    return flotageObjs[i];
                }
            }
            // Once every pooled copy is active, the pool grows by one copy per call.
            GameObject gameObject = GameObject.Instantiate(flotagePfb);

            gameObject.AddComponent<Flotage>();
            flotageObjs.Add(gameObject);

            return gameObject;
        }

        public void RecycleAll()
        {
            for(int i = 0;i < poolTrans.childCount; i++)
            {
                if (poolTrans.GetChild(i).gameObject.activeSelf)
                {
                    poolTrans.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
