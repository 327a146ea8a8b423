/*
 * Spawns enemies and owns the trigger waypoints they use to change route. Init must run after the
 * waypoint table has loaded, because CreateWayPoint builds three trigger spheres from groups 1 to
 * 3 of that table. CreateEnemy picks a weapon by weight, takes a pooled or freshly instantiated
 * object, activates it before Enemy.Init, and records it in enemyList. GameOver redirects every
 * listed enemy to route group 4.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    public class EnemyManager : Singleton<EnemyManager>
    {
        public List<Enemy> enemyList;

        GameObject[] wayPointObjs;

        public void Init()
        {
            enemyList = new List<Enemy>();
            CreateWayPoint();
        }

        /// <summary>
        /// spawnGroupId为0表示刷出的是静态怪物，否则根据组进行动态刷怪
        /// </summary>
        public void CreateEnemy(int monsterId, int spawnGroupId)
        {
            // 获取怪物的武器及装甲数据
            MonsterData monsterData = MonsterModule.GetInstance().GetData(monsterId);
            // A result of -1 means no weapon could be chosen, and no enemy is spawned.
            int weaponId = WeightRandomUtils.GetInstance().GetRandomId(monsterData.weponWeight);
            if (weaponId == -1)
            {
                return;
            }

            GameObject obj;
            // Static monsters (spawnGroupId 0 or below) use a fixed flag prefab. Route monsters
            // come from a pool keyed by weapon.
            if (spawnGroupId <= 0)
            {
                obj = GameObject.Instantiate(Resources.Load<GameObject>("Enemy/yellow/duyanguai_skin_flag"));
            }
            else
            {
                obj = EnemyPool.GetInstance().GetGameObject(weaponId);
            }

            obj.SetActive(true);
            Enemy enemy = obj.GetComponent<Enemy>();
            if (enemy == null)
            {
                enemy = obj.AddComponent<Enemy>();
            }
            enemy.Init(monsterId, weaponId, spawnGroupId);


            enemyList.Add(enemy);
        }

        public void CreateWayPoint()
        {
            //怪物行走路点
            wayPointObjs = new GameObject[3];
            Vector3[] wayPoints = new Vector3[3];
            for (int i = 0; i < wayPoints.Length; i++)
            {
                Vector2 vector2 = WayPointModule.GetInstance().GetDataByGroup(i + 1)[0].wayPoint[0];
                wayPoints[i] = new Vector3(vector2.x, 35f, vector2.y);
            }

            for (int i = 0; i < wayPoints.Length; i++)
            {
                GameObject o = new GameObject();
                o.name = "wayPoint" + (i + 1);
                o.transform.position = wayPoints[i] + Vector3.up * 2;
                o.layer = LayerMask.NameToLayer("WayPoint");
                SphereCollider sc = o.AddComponent<SphereCollider>();
                // A trigger of radius 3 lets walking enemies hit it. Enemy identifies it by
                // comparing positions with these same objects.
                sc.radius = 3.0f;
                sc.isTrigger = true;
                wayPointObjs[i] = o;
            }

            foreach (var o in wayPointObjs)
            {
                // 地面射线检测
                RaycastHit hit;
                if (Physics.Raycast(new Ray(o.transform.position, -o.transform.up), out hit, 100.0f, 1 << LayerMask.NameToLayer("Plane")))
                {
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Plane"))
                    {
                        o.transform.position = new Vector3(o.transform.position.x, hit.point.y, o.transform.position.z);
                    }
                }
            }
        }

        public GameObject[] GetWayPoints()
        {
            return wayPointObjs;
        }

        public void GameOver()
        {
            foreach (Enemy enemy in enemyList)
            {
                enemy.SetNewWayPoint(4);
            }
        }
    }
}
