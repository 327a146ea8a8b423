/*
 * Drives level progression for a run. Level 0 comes before the configured levels: balloons spawn
 * at random intervals beside a random barrel, and the first enemy death moves play to level 1.
 * From level 1 on, Update plays the level's configured timeline, spawning one monster per refresh
 * time into a weighted random zone. Once deaths equal the level's monster count, it waits
 * processInterval seconds and changes level. Going past the last configured level ends the game as
 * a win through GameMananger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    /// <summary>
    /// 进度管理类
    /// </summary>
    public class ProcessManager : Singleton<ProcessManager>
    {
        private int currLevel;// 当前关卡
        /// <summary>
        /// Seconds since the level started, compared with configData.refreshTime. EnemyDead may
        /// jump it forward.
        /// </summary>
        private float currLevelTime;// 当前关卡累积时间
        private ProcessData configData;
        /// <summary>
        /// Index in configData.monsterId of the next monster to spawn.
        /// </summary>
        private int currMonsterIndex;// 当前刷的怪序号
        private int enemyDeadNum; // 怪物死亡的数量
        private List<StageProperty> stagePropList; // 物件
        private AudioSource audioSource;
        /// <summary>
        /// Seconds left until the next balloon in level 0.
        /// </summary>
        private float balloonTime;
        private List<GameObject> stayArrowList;
        /// <summary>
        /// Lets GameOver act once, until RestartLevel clears it.
        /// </summary>
        private bool isOver;
        /// <summary>
        /// Set when a level is cleared. Update changes level once processInterval has run out.
        /// </summary>
        private bool ableChanged; // 是否进入下一关

        // 当前关卡
        public int CurrLevel => currLevel;
        // 怪物死亡的数量
        public int EnemyDeadNum => enemyDeadNum;

        // 进入下一关卡间隔
        private float processInterval;

        /// <summary>
        /// InitStageProp must run before RestartLevel, which resets the barrels through
        /// ChangeLevel(0).
        /// </summary>
        public void Init()
        {
            stayArrowList = new List<GameObject>();
            audioSource = GameObject.Find("ProcessAudioSource").GetComponent<AudioSource>();
            InitStageProp();
            RestartLevel();
        }

        public void AddStayArrow(GameObject arrowObj)
        {
            stayArrowList.Add(arrowObj);
        }

        private void ResetStayArrows()
        {
            if (stayArrowList != null && stayArrowList.Count > 0)
            {
                // Walks backward so RemoveAt does not shift entries not yet visited.
                for (int i = stayArrowList.Count - 1; i >= 0; i--)
                {
                    UnityEngine.Object.Destroy(stayArrowList[i]);
                    stayArrowList.RemoveAt(i);
                }
            }
            stayArrowList = new List<GameObject>();
        }

        // 初始化桶信息
        private void InitStageProp()
        {
            stagePropList = new List<StageProperty>();
            Transform propTrans = GameObject.Find("BarrelTrans").transform;
            for (int i = 0; i < propTrans.childCount; i++)
            {
                stagePropList.Add(propTrans.GetChild(i).GetComponent<StageProperty>());
            }
        }

        //重置障碍桶场景
        private void ResetStagePorperty()
        {
            foreach (StageProperty p in stagePropList)
            {
                if (p != null)
                {
                    p.ResetProp();
                }
            }
        }

        // 重新开始游戏
        public void RestartLevel()
        {
            isOver = false;
            ableChanged = false;
            processInterval = 0f;
            // The balloonSpawnTime setting holds a minimum and maximum in seconds, and the first
            // balloon waits a random time between them.
            Vector2 ballon = Singleton<GameModule>.GetInstance().GetDoubleParams("balloonSpawnTime");
            balloonTime = UnityEngine.Random.Range(ballon.x, ballon.y);

            ChangeLevel(0);
            // Level 0 gets one enemy, id 1 with zone -1. Update waits for its death.
            Singleton<EnemyManager>.GetInstance().CreateEnemy(1, -1);
        }

        /// <summary>
        /// 更换关卡
        /// </summary>
        /// <param name="curr"></param>
        public void ChangeLevel(int curr)
        {
            currLevel = curr;

            // Barrels, stuck arrows and the barrel count are reset on entering levels 0 and 1, not
            // between later levels.
            if (curr == 0 || curr == 1)
            {
                ResetStagePorperty();
                ResetStayArrows();
                Singleton<GameMananger>.GetInstance().barrelTriggerCount = 0;
            }

            // Level 0 stops here, with no voice and no config data.
            if (curr <= 0)
            {
                enemyDeadNum = 0;
                Singleton<UIManager>.GetInstance().SetDefaultProcess(false);
                return;
            }

            ResetStayArrows();

            audioSource.clip = Resources.Load<AudioClip>("Voice/Process/Change");
            if(UserSettings.ins.openEffect)
                audioSource.Play();

            Singleton<UIManager>.GetInstance().SetDefaultProcess(true);
            // Reaching one past the last configured level ends the game as a win.
            if (currLevel > Singleton<ProcessModule>.GetInstance().processDataDic.Count)
            {
                Singleton<GameMananger>.GetInstance().GameOver(true);
            }

            currMonsterIndex = 0;
            // 设置关卡配置数据
            configData = Singleton<ProcessModule>.GetInstance().GetData(currLevel);
            currLevelTime = 0f;
            enemyDeadNum = 0;
        }

        public void Update()
        {
            if (currLevel <= 0 )
            {
                // 气球
                if (balloonTime <= 0)
                {
                    GameObject balloonObj = Singleton<BalloonPool>.GetInstance().GetGameObject();
                    // 随机抽取一个桶作为位置
                    Transform stageBar =
                        stagePropList[UnityEngine.Random.Range(0, stagePropList.Count - 1)].transform;
                    // Random.Range with ints excludes its maximum, so the last barrel in the list
                    // is never picked. The balloon appears 5 units along world forward from the
                    // chosen barrel.
                    balloonObj.transform.position = new Vector3(stageBar.position.x, stageBar.position.y, stageBar.position.z) + Vector3.forward * 5;
                    balloonObj.SetActive(true);

                    // 随机间隔
                    Vector2 ballon = Singleton<GameModule>.GetInstance().GetDoubleParams("balloonSpawnTime");
                    balloonTime = UnityEngine.Random.Range(ballon.x, ballon.y);
                }
                else
                {
                    balloonTime -= Time.deltaTime;
                }

                if (enemyDeadNum == 1)
                {
                    // currLevel is incremented here and ChangeLevel stores the same value again.
                    ChangeLevel((++currLevel));
                }
                return;
            }

            // After a level is cleared, the interval runs out first, and the next frame changes
            // level.
            if (processInterval > 0)
            {
                processInterval -= Time.deltaTime;
                return;
            }

            if (ableChanged)
            {
                ChangeLevel((++currLevel));
                ableChanged = false;
                return;
            }

            if (currLevel > Singleton<ProcessModule>.GetInstance().processDataDic.Count)
            {
                return;
            }


            currLevelTime += Time.deltaTime;
            // At most one monster spawns per frame, and only while the index is below the count.
            // With refresh times 0, 10 and 20, the three monsters appear 0, 10 and 20 seconds into
            // the level.
            if (currMonsterIndex + 1 <= configData.monsterId.Count &&
                currLevelTime >= configData.refreshTime[currMonsterIndex])
            {

                int curZoneId =Singleton<WeightRandomUtils>.GetInstance().GetRandomId(configData.weight[currMonsterIndex]);
                Singleton<EnemyManager>.GetInstance().CreateEnemy(configData.monsterId[currMonsterIndex], curZoneId);
                currMonsterIndex++;
            }

            // This is true on every frame once all have died, but after processInterval is set the
            // early return above waits it out.
            if (enemyDeadNum == configData.monsterId.Count)
            {
                processInterval = Singleton<GameModule>.GetInstance().GetData("processInterval");
                ableChanged = true;
            }
        }

        public void EnemyDead()
        {
            // Counted even in level 0, where Update waits for exactly one death.
            enemyDeadNum++;

            if (currLevel <= 0) return;
            if (enemyDeadNum >= configData.monsterId.Count) return;

            // With no enemies alive, the level clock jumps to the next refresh time, using the
            // death count as that monster's index. With refresh times 0, 10 and 20, a first death
            // at 3 seconds moves the clock to 10, so the second monster spawns on the next frame.
            if (Singleton<EnemyManager>.GetInstance().enemyList.Count <= 0
                && currLevelTime <= configData.refreshTime[enemyDeadNum])
            {
                currLevelTime = configData.refreshTime[enemyDeadNum];
            }
        }

        public void GameOver(bool isWin)
        {
            if (isOver)
            {
                return;
            }
            audioSource.clip = Resources.Load<AudioClip>("Voice/Process/" + (isWin ? "Success" : "Defeat"));
            if (UserSettings.ins.openEffect)
                audioSource.Play();

            isOver = true;
        }
    }
}
