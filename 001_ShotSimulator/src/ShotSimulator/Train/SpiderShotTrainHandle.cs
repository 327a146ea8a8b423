/*
 * Runs the spider drill, in which targets appear one at a time on nine preset points per
 * difficulty: a centre point, four points on the left and four on the right. PrepareTrain places
 * and scales a backdrop object to fit the difficulty before the session starts. Each spawn raises
 * roundIndex, and this counter drives two separate cycles: a four-round position cycle (centre,
 * left, centre, right) and a three-round cycle in which rounds 1, 4, 7 and so on have no timeout
 * and use firstBaseScore. Hits score and respawn at once, while misses and timeouts reset the
 * streak and subtract a penalty.
 */
using System.Collections.Generic;
using UnityEngine;
using ShotSimulator.Tool;
using ShotSimulator.Target;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 蜘蛛
    /// 
    /// 训练规则:
    /// 目标出现在扩散圆弧线上的圆圈位置（按难度生成，一共有9个圆圈排列），射击者射击目标后出现下一个目标，同时计分板输出成绩。
    /// 得分规则:
    /// 射击成功得分公式为：
    /// 射击成绩=基数+连续击中数量*基数*10%（若连续为0，则相加为0。）+命中圆心*基数*0.5%（若未命中圆心则相加为0）。
    /// 
    /// </summary>
    public class SpiderShotTrainHandle : BaseTrainHandle
    {
        private SphereShotTarget curTarget;
        private TimeTask m_ObserveTimer;
        private Info.SpiderShotTrainDifficultyData m_DifficultyData;
        private Info.SpiderShotTrainScoreData m_ScoreData;

        int roundIndex = 0;
        /// <summary>
        /// Index 0 is the centre, indices 1 to 4 have negative x (left side) and indices 5 to 8
        /// positive x (right side); RandomPosition relies on this ordering.
        /// </summary>
        Dictionary<DifficultyType, List<Vector2>> m_SpiderPosDictionary = new Dictionary<DifficultyType, List<Vector2>>
        {
            { DifficultyType.Standard, new List<Vector2> { new Vector2(0,0),
                new Vector2(-1.75f,1.25f), new Vector2(-2.5f,0.5f),new Vector2(-2f,-0.5f),new Vector2(-1.25f,-1f),
                new Vector2(1.75f,1.25f), new Vector2(2.5f,0.5f),new Vector2(2f,-0.5f),new Vector2(1.25f,-1f)} },
            { DifficultyType.Advance, new List<Vector2> { new Vector2(0,0),    new Vector2(-3.25f,2f),new Vector2(-4.25f,1f),new Vector2(-4f,-0.75f),new Vector2(-2.25f,-1.5f),
                                                                               new Vector2(3.25f,2f),new Vector2(4.25f,1f),new Vector2(4f,-0.75f),new Vector2(2.25f,-1.5f)}},
            { DifficultyType.Professional, new List<Vector2> { new Vector2(0,0),
                new Vector2(-5f,3.25f), new Vector2(-6.5f,1.5f),new Vector2(-6f,-1f),new Vector2(-3.25f,-1.5f),
                new Vector2(5f,3.25f), new Vector2(6.5f,1.5f),new Vector2(6f,-1f),new Vector2(3.25f,-1.5f)}},
        };
        /// <summary>
        /// For each difficulty, entry 0 is the backdrop child's local position and entry 1 its
        /// local scale.
        /// </summary>
        Dictionary<DifficultyType, List<Vector3>> m_SpiderObjTransform = new Dictionary<DifficultyType, List<Vector3>>
        {
            { DifficultyType.Standard, new List<Vector3> { new Vector3(0,0.5f,6f), new Vector3(2,1,1) } },
            { DifficultyType.Advance, new List<Vector3> { new Vector3(0,1.75f,11f), new Vector3(3.5f,1.75f,1) }},
            { DifficultyType.Professional, new List<Vector3> { new Vector3(0,3.0f,16.5f), new Vector3(7,2.25f,1f) } },
        };

        GameObject spiderObj;
        private double TotalHitNum { get { return m_TotalHitNum; } set { m_TotalHitNum = value; UpdatePrecision(); } }
        private double m_TotalHitNum;
        private double MissHitNum { get { return m_MissHitNum; } set { m_MissHitNum = value; UpdatePrecision(); } }
        private double m_MissHitNum;
        private double totalTargetNum;
        public SpiderShotTrainHandle(BaseTrainCallBack callBack, Info.BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);
            this.m_DifficultyData = info.GetDifficultyData<Info.SpiderShotTrainDifficultyData>(difficultyType);
            this.m_ScoreData = info.GetScoreData<Info.SpiderShotTrainScoreData>(difficultyType);
        }

        protected override void ResetTrain()
        {
            ResetTarget();
            // Set to -1 so that the next GenerateShotTarget raises it to 0, a centred round that
            // is timed.
            roundIndex = -1;
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            totalTargetNum = 0;
            TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
            // The backdrop created in PrepareTrain is removed together with the targets.
            GameObject.Destroy(spiderObj);
        }

        public override void PrepareTrain()
        {
            base.PrepareTrain();

            var spider = Resources.Load<GameObject>("Prefabs/SpiderObj");
            spiderObj = GameObject.Instantiate<GameObject>(spider);
            // Uses the layout of the chosen difficulty.
            spiderObj.transform.GetChild(0).transform.localPosition = m_SpiderObjTransform[m_DifficultyType][0];
            spiderObj.transform.GetChild(0).transform.localScale = m_SpiderObjTransform[m_DifficultyType][1];
        }


        public override void StartTrain()
        {
            base.StartTrain();
            GenerateShotTarget();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            if (m_ObserveTimer != null)
            {
                m_ObserveTimer.pause = true;
            }
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();
            if (m_ObserveTimer != null)
            {
                m_ObserveTimer.pause = false;
            }
        }

        public override void CalculateTrainResult()
        {
            // Hits per second over the session length, e.g. 30 hits in 60 seconds gives 0.5.
            SetResultMetricsDataValue(Info.MetricsType.Kill_Sec, System.Math.Round((double)TotalHitNum / (double)TrainInfo.duration, 2));
            SetResultMetricsDataValue(Info.MetricsType.Target, totalTargetNum);
            // Session length divided by hits, e.g. 60 seconds and 30 hits gives 2.
            SetResultMetricsDataValue(Info.MetricsType.TimeToKill, System.Math.Round((double)TrainInfo.duration / TotalHitNum, 2));
            // Shots fired per hit, e.g. 40 shots with 32 hits gives 1.25.
            SetResultMetricsDataValue(Info.MetricsType.ShotsPerKill, System.Math.Round((double)(TotalHitNum + MissHitNum) / TotalHitNum, 2));
        }

        void UpdatePrecision()
        {
            double totalShotNum = TotalHitNum + MissHitNum;
            double temporary = 0;
            if (totalShotNum != 0)
            {
                temporary = System.Math.Round((double)TotalHitNum / totalShotNum, 2);
            }
            SetResultMetricsDataValue(Info.MetricsType.Precision, temporary);
        }

        void OnShottedTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                // Rounds where roundIndex % 3 == 1 use firstBaseScore, and all other rounds use
                // secondBaseScore.
                var baseScore = roundIndex % 3 == 1 ? m_ScoreData.firstBaseScore : m_ScoreData.secondBaseScore;
                // The streak bonus uses the count from before this hit, e.g. base 10, comboMul 0.1
                // and three earlier hits gives 3.
                int continousScore = Mathf.CeilToInt(baseScore * comboNums * m_ScoreData.comboMul);
                var isBestHitScore = m_IsBestHit ? Mathf.CeilToInt(baseScore * m_ScoreData.bestHitMul) : 0;
                IncreaseScore(baseScore + continousScore + isBestHitScore);
                ++comboNums;
                ++TotalHitNum;
                TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
                m_ObserveTimer = null;
                DestroyShootTarget(target as SphereShotTarget);

                // Each hit advances to the next round immediately, which moves both the position
                // cycle and the timeout cycle.
                GenerateShotTarget();
            }
            else
            {
                ++MissHitNum;
                comboNums = 0;
                // 计算射击失败成绩
                var missScore = Mathf.CeilToInt((roundIndex % 3 == 1 ? m_ScoreData.firstBaseScore : m_ScoreData.secondBaseScore) * m_ScoreData.missPunitiveMul);
                IncreaseScore(missScore * (-1));
            }
        }

        [ContextMenu("生成射击目标")]
        void GenerateShotTarget()
        {
            roundIndex++;
            var aimPointPrefab = Resources.Load<GameObject>("Prefabs/SphereTarget");
            var spawnAimPoint = GameObject.Instantiate<GameObject>(aimPointPrefab);
            curTarget = spawnAimPoint.GetComponent<SphereShotTarget>();
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = Screen.ScreenEffectManager.GetInstance().GetTargetColor();
            // The layout point gives x and y, and depth comes from the difficulty distance, so
            // each preset point is placed at that depth.
            var ranVector = RandomPosition();
            Vector3 temWorld = ranVector;
            temWorld.z = m_DifficultyData.distance;
            curTarget.Init(1, ReduceHealthTriggerType.OnClick, false, ReduceHealthType.Per, MotionType.None, temWorld);
            curTarget.IsRunning = true;
            // Untimed rounds are those where roundIndex % 3 == 1; since the cycle has length 3 and
            // positions repeat every 4, round 1 is left, round 4 centre, round 7 right and round
            // 10 centre.
            if (roundIndex % 3 != 1)
            {

                m_ObserveTimer = TimerSystem.GetInstance().AddTimeTask(ObserveTimerTimeOut, m_DifficultyData.duration, 1);
            }
            ++totalTargetNum;
            StartBestHitTimer();
        }

        void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                target.IsRunning = false;
                GameObject.Destroy(target.gameObject);
            }
        }

        void ObserveTimerTimeOut()
        {
            comboNums = 0;
            var continousScore = roundIndex % 3 == 1 ? m_ScoreData.firstBaseScore : m_ScoreData.secondBaseScore;
            // The timeout penalty adds integer jitter from -3 to 2, because the upper bound of
            // Random.Range is exclusive.
            int overTimeScore = Mathf.CeilToInt(continousScore * m_ScoreData.timeOutPunitiveMul) + Random.Range(-3, 3);
            IncreaseScore(overTimeScore * (-1));
            m_ObserveTimer = null;
            // curTarget is the expired target, since every hit replaces it with a new spawn before
            // any timeout can fire.
            DestroyShootTarget(curTarget);
            GenerateShotTarget();
        }

        Vector2 RandomPosition()
        {
            // Rounds 0 and 2 of each group of four use the centre, round 1 picks one of the four
            // left points and round 3 one of the four right points, because the integer
            // Random.Range excludes its upper bound.
            switch (roundIndex % 4)
            {
                case 0:
                case 2:
                    return m_SpiderPosDictionary[m_DifficultyType][0];
                case 1:
                    return m_SpiderPosDictionary[m_DifficultyType][Random.Range(1, 5)];
                case 3:
                    return m_SpiderPosDictionary[m_DifficultyType][Random.Range(5, 9)];
            }
            return Vector3.zero;
        }


        void ResetTarget()
        {
            if (curTarget != null)
            {
                curTarget.IsRunning = false;
                GameObject.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }
    }
}
