/*
 * Boots the game scene. Awake clears singletons, creates the analytics object and starts seven CSV
 * table loads in parallel; each load's callback decrements coroutineNum. When the last one
 * finishes, pools, the game type, the UI and the game manager are initialized. The UI's init
 * callback then sets up floating text, enemies and level flow. Update drives GameMananger and
 * ProcessManager only after that point.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace WildAttack
{
    public class GameEnter : MonoBehaviour
    {
        UserGameAnalyse1 userGameAnalyse1;

        bool bCanUpdate = false;

        [SerializeField]
        GameTypeEnum initGameType;

        void Awake()
        {
            // Local two-player mode switches the infrared input to multi-point, full-screen
            // tracking.
            if (initGameType == GameTypeEnum.LocalTwoPlayer)
            {
                InfraredDemo._ins?.SetSinglePoint(value: false, screenPointType: ScreenPointTypeEnum.FullScreen);
            }

            // Clearing here and again in OnDestroy keeps singleton state from carrying over
            // between scene loads.
            SingletonManager.Clear();

            userGameAnalyse1 = UserGameAnalyse1.CreateWhenGameStartAndReturn(14);

            ModuleInit();
        }

        void Start()
        {
        }

        private void OnDestroy()
        {
            SingletonManager.Clear();
        }

        void ObjectPoolInit()
        {
            EnemyPool.GetInstance().Init();
            BalloonPool.GetInstance().Init();
        }

        void ModuleInit()
        {
            StartCoroutine(GameModule.GetInstance().LoadCSV("global.csv", () =>
            {
                CoroutineSubNum();
            }));
            StartCoroutine(MonsterModule.GetInstance().LoadCSV("monster.csv", () =>
            {
                CoroutineSubNum();
            }));
            StartCoroutine(WeaponModule.GetInstance().LoadCSV("weapon.csv", () =>
            {
                CoroutineSubNum();
            }));
            StartCoroutine(StagePropertyModule.GetInstance().LoadCSV("stageProperty.csv", () =>
            {
                CoroutineSubNum();
            }));
            StartCoroutine(WayPointModule.GetInstance().LoadCSV("wayPoint.csv", () =>
            {
                CoroutineSubNum();
            }));
            StartCoroutine(ProcessModule.GetInstance().LoadCSV("process.csv", () =>
            {
                CoroutineSubNum();
            }));
            StartCoroutine(StringModule.GetInstance().LoadCSV("strings.csv", () =>
            {
                CoroutineSubNum();
            }));
        }

        /// <summary>
        /// Must equal the number of LoadCSV calls in ModuleInit, currently seven. Adding a table
        /// without raising it starts the game before all tables are ready, while lowering it means
        /// initialization never runs.
        /// </summary>
        int coroutineNum = 7;

        void Update()
        {
            if (coroutineNum == 0 && bCanUpdate)
            {
                GameMananger.GetInstance().Update();
                ProcessManager.GetInstance().Update();
            }
        }

        public void CoroutineSubNum()
        {
            coroutineNum--;
            if (coroutineNum == 0)
            {
                ObjectPoolInit();

                GameMananger.GetInstance().InitGameType(initGameType);
                FindAnyObjectByType<ValsaNiaController>().onInit();
                // EnemyManager.Init reads waypoint data, so it has to run inside this callback,
                // after every table has loaded.
                UIManager.GetInstance().Init(userGameAnalyse1, () =>
                {
                    FlotagePool.GetInstance().Init();
                    EnemyManager.GetInstance().Init();

                    ProcessManager.GetInstance().Init();
                });
                GameMananger.GetInstance().Init(userGameAnalyse1);

                // Only now does Update start ticking the managers.
                bCanUpdate = true;
            }
        }
    }
}
