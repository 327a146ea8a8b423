/*
 * Runs a small-target drill that alternates a target at screen centre with one at a random
 * position. A counter incremented by each spawn chooses the placement and the base score: odd
 * rounds are centred and have no timeout, while even rounds are random and timed. Every hit
 * scores, destroys the target and spawns the next one at once, whereas a timed target that expires
 * is penalised and replaced. Reaction time is gathered only from the timed rounds and averaged in
 * CalculateTrainResult, along with kills per second, total kills and the number of targets.
 */
using ShotSimulator.Target;
using ShotSimulator.Tool;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 小目标训练
    /// 
    /// 训练规则:
    /// 目标交替出现在屏幕中心与随机位置，射击者射击目标后出现下一个目标，同时计分板输出成绩。
    /// 得分规则:
    /// 射击成功得分公式为：
    /// 射击成绩=基数+连续击中数量*基数*10%（若连续为0，则相加为0。）+命中圆心*基数*0.5%（若未命中圆心则相加为0）。
    /// 
    /// </summary>
    public class SmallTargetShotTrainHandle : BaseTrainHandle
    {
        private Info.SmallTargetShotTrainInfoDifficultyData m_DifficultyData;
        private Info.SmallTargetShotTrainScoreData m_ScoreData;
        /// <summary>
        /// Timeout for the current even round; it stays null during odd, centred rounds.
        /// </summary>
        private TimeTask m_ObserveTimer;

        /// <summary>
        /// Odd values mean a centred, untimed round and even values a random, timed one; the
        /// counter rises before each spawn, so the first target is round 1.
        /// </summary>
        int roundIndex = 0;

        private double TotalHitNum { get { return m_TotalHitNum; } set { m_TotalHitNum = value; UpdatePrecision(); } }
        private double m_TotalHitNum;
        private double MissHitNum { get { return m_MissHitNum; } set { m_MissHitNum = value; UpdatePrecision(); } }
        private double m_MissHitNum;

        private double totalTargetNum;
        private float totalReactionTime;
        /// <summary>
        /// The number of timed rounds that ended, whether by a hit or by timeout, which is the
        /// divisor for average reaction time.
        /// </summary>
        private double timedTargetNum;
        public SmallTargetShotTrainHandle(BaseTrainCallBack callBack, Info.BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);
            this.m_DifficultyData = info.GetDifficultyData<Info.SmallTargetShotTrainInfoDifficultyData>(difficultyType);
            this.m_ScoreData = info.GetScoreData<Info.SmallTargetShotTrainScoreData>(difficultyType);
        }

        protected override void ResetTrain()
        {
            ResetTarget();
            TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
            roundIndex = 0;
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            totalTargetNum = 0;
            totalReactionTime = 0;
            timedTargetNum = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            // Counters are cleared here after the base start, so every session starts from round 0
            // even without an earlier reset.
            ResetTrain();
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
            // Hits per second over the configured session length, e.g. 30 hits in 60 seconds gives
            // 0.5.
            SetResultMetricsDataValue(Info.MetricsType.Kill_Sec, System.Math.Round((double)TotalHitNum / (double)TrainInfo.duration, 2));
            SetResultMetricsDataValue(Info.MetricsType.KillTotal, TotalHitNum);
            // Reaction time is summed from timed (even-round) targets only and divided by their
            // count.
            SetResultMetricsDataValue(Info.MetricsType.ReactionTime, System.Math.Round((double)totalReactionTime / timedTargetNum, 2));
            SetResultMetricsDataValue(Info.MetricsType.Target, totalTargetNum);
        }

        /// <summary>
        /// Republished through the property setters on every hit or miss; e.g. 8 hits and 2 misses
        /// gives 0.8.
        /// </summary>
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
                // The base score follows the round's parity, with firstBaseScore for centred odd
                // rounds and secondBaseScore for random even rounds.
                var baseScore = roundIndex % 2 == 1 ? m_ScoreData.firstBaseScore : m_ScoreData.secondBaseScore;
                int continousScore = Mathf.CeilToInt(baseScore * comboNums * m_ScoreData.comboMul);
                // An extra share of the base score is added when the base class's best-hit flag is
                // set, e.g. base 20 and bestHitMul 0.05 gives ceil(1) = 1.
                var isBestHitScore = m_IsBestHit ? Mathf.CeilToInt(baseScore * m_ScoreData.bestHitMul) : 0;
                IncreaseScore(baseScore + continousScore + isBestHitScore);
                ++comboNums;
                ++TotalHitNum;
                if (m_ObserveTimer != null)
                {
                    // Time since the target appeared is the timer's full delay minus what remains,
                    // e.g. 2 minus 1.4 gives 0.6 seconds.
                    totalReactionTime += m_ObserveTimer.delay - m_ObserveTimer.remainingTime;
                    ++timedTargetNum;
                }
                TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
                m_ObserveTimer = null;
                if (target != null)
                {
                    DestroyShootTarget(target as SphereShotTarget);
                }

                // Every hit spawns the next target at once, with no health check.
                GenerateShotTarget();
            }
            else
            {
                ++MissHitNum;
                comboNums = 0;
                // 计算射击失败成绩
                var missScore = Mathf.CeilToInt((roundIndex % 2 == 1 ? m_ScoreData.firstBaseScore : m_ScoreData.secondBaseScore) * m_ScoreData.missPunitiveMul);
                IncreaseScore(missScore * (-1));
            }
        }

        [ContextMenu("生成射击目标")]
        void GenerateShotTarget()
        {
            // Incrementing first flips the parity, so a hit on a centred target is followed by a
            // random, timed one.
            roundIndex++;
            var aimPointPrefab = Resources.Load<GameObject>("Prefabs/SmallSphereTarget");
            var spawnAimPoint = GameObject.Instantiate<GameObject>(aimPointPrefab);
            curTarget = spawnAimPoint.GetComponent<SphereShotTarget>();
            curTarget.IsRunning = true;
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = Screen.ScreenEffectManager.GetInstance().GetTargetColor();
            // Odd rounds use half width and half height of the screen at depth 10, which is the
            // centre; even rounds use RandomPosition.
            var targetPos = roundIndex % 2 == 1
                ? ExtraTool.GetWorldPositionWithResolutionPercent(0.5f, 0.5f, 10f)
                : RandomPosition();

            curTarget.Init(1, ReduceHealthTriggerType.OnClick, false, ReduceHealthType.Per, MotionType.None, targetPos);
            if (roundIndex % 2 != 1)
            {
                var finalDuration = m_DifficultyData.duration;
                m_ObserveTimer = TimerSystem.GetInstance().AddTimeTask(ObserveTimerTimeOut, finalDuration, 1);
            }
            ++totalTargetNum;
            StartBestHitTimer();

        }

        SphereShotTarget curTarget;
        void ObserveTimerTimeOut()
        {
            comboNums = 0;
            var continousScore = roundIndex % 2 == 1 ? m_ScoreData.firstBaseScore : m_ScoreData.secondBaseScore;
            int overTimeScore = Mathf.CeilToInt(continousScore * m_ScoreData.timeOutPunitiveMul) + Random.Range(-3, 3);
            IncreaseScore(overTimeScore * (-1));
            // A target that expires counts its whole delay as reaction time, so timeouts raise the
            // average rather than being left out.
            totalReactionTime += m_ObserveTimer.delay;
            ++timedTargetNum;
            m_ObserveTimer = null;
            DestroyShootTarget(curTarget);
            GenerateShotTarget();
        }

        Vector3 RandomPosition()
        {
            // The spawn bounds are fixed regardless of difficulty, at depth 10 with the same
            // corner offsets used for the Advance reload drill, apart from the upper vertical
            // limit.
            var horizontalOffset = new Vector2(-8f, 8f);
            var verticalOffset = new Vector2(-1.5f, 3f);

            var leftBottom = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset, 10f, horizontalOffset, verticalOffset);
            var rightTop = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset, 10f, horizontalOffset, verticalOffset);

            return ExtraTool.RandomPosition(leftBottom, rightTop);
        }

        void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                target.IsRunning = false;
                GameObject.Destroy(target.gameObject);
            }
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
