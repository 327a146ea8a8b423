/*
 * Runs a reaction round in which one still sphere appears at a time, either near or far.
 * GenerateShotTarget spawns it and starts a 2.5-second observe timer. A hit or the timer's expiry
 * removes the sphere, and DestroyShootTarget then schedules the next spawn 2 seconds later. The
 * time from spawn to hit, or the full 2.5 seconds on a timeout, is added to totalReactionTime,
 * which CalculateTrainResult averages over hits, misses and timeouts. current_IsFar is set by
 * RandomPosition for each spawn and read by every scoring path until the next spawn.
 */
using System;
using ShotSimulator.Screen;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 反应训练模式
    /// </summary>
    public class ReactionShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// 当前生成的目标
        /// </summary>
        private SphereShotTarget curTarget;

        /// <summary>
        /// 观察定时器
        /// </summary>
        private TimeTask m_ObserveTimer;

        /// <summary>
        /// 间隔定时器
        /// </summary>
        private TimeTask m_IntervalTimer;

        /// <summary>
        /// 是否是远距离目标
        /// </summary>
        private bool current_IsFar;

        /// <summary>
        /// 难度数据
        /// </summary>
        private ReactionShotTrainDifficultyData m_DifficultyData;

        /// <summary>
        /// 计分数据
        /// </summary>
        private ReactionShotTrainScoreData m_ScoreData;

        /// <summary>
        /// 累计的命中数量
        /// </summary>
        private double TotalHitNum
        {
            get { return m_TotalHitNum; }
            set
            {
                m_TotalHitNum = value;
                // Every assignment, including ++, recomputes and publishes Precision.
                UpdatePrecision();
            }
        }

        /// <summary>
        /// 累计未命中的数量
        /// </summary>
        private double MissHitNum
        {
            get { return m_MissHitNum; }
            set
            {
                m_MissHitNum = value;
                UpdatePrecision();
            }
        }

        /// <summary>
        /// Backing fields; ResetTrain zeroes these directly without publishing Precision.
        /// </summary>
        private double m_TotalHitNum;
        private double m_MissHitNum;

        /// <summary>
        /// 累计超时的数量
        /// </summary>
        private double m_TimeoutNum;

        /// <summary>
        /// 累计的反应时间
        /// </summary>
        protected float totalReactionTime;

        public ReactionShotTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info,difficultyType)
        {
            this.SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);
            this.m_DifficultyData = info.GetDifficultyData<ReactionShotTrainDifficultyData>(m_DifficultyType);
            this.m_ScoreData = info.GetScoreData<ReactionShotTrainScoreData>(m_DifficultyType);
        }

        protected override void ResetTrain()
        {
            ResetTarget();
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            m_TimeoutNum = 0;
            totalReactionTime = 0;
            // Both timers are removed so that neither a pending timeout nor a pending spawn fires
            // into the next round.
            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;

            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_IntervalTimer);
            m_IntervalTimer = null;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            GenerateShotTarget();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            // Only timers that are still pending are non-null, so only those are paused;
            // ContinueTrain resumes the same ones.
            if (this.m_ObserveTimer != null)
            {
                this.m_ObserveTimer.pause = true;
            }

            if (this.m_IntervalTimer != null)
            {
                this.m_IntervalTimer.pause = true;
            }
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();
            if (this.m_ObserveTimer != null)
            {
                this.m_ObserveTimer.pause = false;
            }

            if (this.m_IntervalTimer != null)
            {
                this.m_IntervalTimer.pause = false;
            }
        }

        public override void CalculateTrainResult()
        {
            // Example: 12 seconds in total over 8 hits, 1 miss and 1 timeout gives a ReactionTime
            // of 1.2. KillTotal equals hits, since each hit removes the sphere.
            SetResultMetricsDataValue(MetricsType.ReactionTime, Math.Round(this.totalReactionTime / (this.TotalHitNum + this.MissHitNum + this.m_TimeoutNum), 2));
            SetResultMetricsDataValue(MetricsType.Kill_Sec, Math.Round(this.TotalHitNum / TrainInfo.duration, 2));
            SetResultMetricsDataValue(MetricsType.KillTotal, this.TotalHitNum);
        }

        /// <summary>
        /// 更新精准度
        /// </summary>
        private void UpdatePrecision()
        {
            var total = TotalHitNum + MissHitNum;
            double precision = 0;
            if (total != 0)
            {
                precision = Math.Round(TotalHitNum / total, 2);
            }

            SetResultMetricsDataValue(MetricsType.Precision, precision);
        }

        /// <summary>
        /// 射击到目标
        /// </summary>
        /// <param name="target"></param>
        private void OnShottedTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                this.TotalHitNum++;
                // delay minus remainingTime is how long the observe timer has run, so this adds
                // the time taken to hit this sphere. It is read before the timer is removed.
                this.totalReactionTime = this.totalReactionTime + (m_ObserveTimer.delay - m_ObserveTimer.remainingTime);
                MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_ObserveTimer);
                this.m_ObserveTimer = null;
                // Destroying the sphere schedules the next one after the interval.
                this.DestroyShootTarget(target as SphereShotTarget);
                // Far spheres use farBaseScore and near ones nearBaseScore. Example: base 20,
                // comboNums 3 and comboMul 0.1 give ceil(6) = 6 combo points.
                var basePoint = current_IsFar ? m_ScoreData.farBaseScore : m_ScoreData.nearBaseScore;
                var comboScore = Mathf.CeilToInt(basePoint * this.comboNums * m_ScoreData.comboMul);
                var bestHitScore = m_IsBestHit ? Mathf.CeilToInt(basePoint * m_ScoreData.bestHitMul) : 0;
                IncreaseScore(basePoint + comboScore + bestHitScore);
                this.comboNums++;
            }
            else
            {
                // MISS
                this.MissHitNum++;
                this.comboNums = 0;
                // A miss resets the combo and subtracts ceil(base × missPunitiveMul) with no
                // jitter. The sphere stays, and its observe timer keeps running.
                var score = Mathf.CeilToInt((current_IsFar ? m_ScoreData.farBaseScore : m_ScoreData.nearBaseScore) * m_ScoreData.missPunitiveMul);
                IncreaseScore(score*-1);
            }
        }

        #region 目标控制

        private void GenerateShotTarget()
        {
            // The best-hit window opens before the sphere is created.
            StartBestHitTimer();
            var targetGo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            curTarget = targetGo.GetComponent<SphereShotTarget>();
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = MonoSingleton<ScreenEffectManager>.GetInstance().GetTargetColor();
            // RandomPosition runs inside this call and sets current_IsFar, so all scoring for this
            // sphere uses the choice made here. MotionType.None and a null path keep the sphere
            // still.
            curTarget.Init(1, ReduceHealthTriggerType.OnClick, false, ReduceHealthType.Per, MotionType.None,
                RandomPosition(), null, 5f);
            this.curTarget.IsRunning = true;
            // If no hit arrives within 2.5 seconds, ObserveTimerTimeOut records a timeout.
            this.m_ObserveTimer = MonoSingleton<TimerSystem>.GetInstance()
                .AddTimeTask(ObserveTimerTimeOut, 2.5f);
        }

        private void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                target.IsRunning = false;
                UnityEngine.Object.Destroy(target.gameObject);
            }

            // The next sphere appears 2 seconds after each removal, whether by hit or by timeout.
            this.m_IntervalTimer = MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(IntervalTimerTimeOut, 2f);
        }

        private void IntervalTimerTimeOut()
        {
            GenerateShotTarget();
        }

        private void ObserveTimerTimeOut()
        {
            // A timeout costs the same as a miss and resets the combo. It counts in m_TimeoutNum
            // rather than MissHitNum, so precision is unchanged while the reaction average takes
            // the full 2.5 seconds.
            this.comboNums = 0;
            var score = Mathf.CeilToInt((current_IsFar ? m_ScoreData.farBaseScore : m_ScoreData.nearBaseScore) * m_ScoreData.missPunitiveMul);
            IncreaseScore(score*-1);
            this.m_ObserveTimer = null;
            this.totalReactionTime = this.totalReactionTime + 2.5f;
            this.m_TimeoutNum++;
            this.DestroyShootTarget(curTarget);
        }

        #endregion

        private Vector3 RandomPosition()
        {
            // The near or far choice uses farProbability and is kept in current_IsFar for scoring.
            current_IsFar = ExtraTool.IsProbabolityInclusive(m_DifficultyData.farProbability);

            Vector2 relativeWorldXRange = Vector2.zero;
            Vector2 relativeWorldZRange = Vector2.zero;

            if (current_IsFar)
            {
                switch (m_DifficultyType)
                {
                    case DifficultyType.Standard:
                        relativeWorldXRange = new Vector2(-8f, 8f);
                        relativeWorldZRange = new Vector2(-1.5f, 3.5f);
                        break;
                    case DifficultyType.Advance:
                        relativeWorldXRange = new Vector2(-8, 8);
                        relativeWorldZRange = new Vector2(-1.5f, 5);
                        break;
                    case DifficultyType.Professional:
                        relativeWorldXRange = new Vector2(-8, 8);
                        relativeWorldZRange = new Vector2(-1.5f, 5);
                        break;
                }
            }
            else
            {
                // Near spheres use the same world ranges at every difficulty.
                relativeWorldXRange = new Vector2(-4, 4);
                relativeWorldZRange = new Vector2(-1.5f, 1.5f);
            }

            // The corners are the sphere's screen offsets projected at farDistance or
            // nearDistance, and the spawn point is drawn between them.
            var leftBottomPosition = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset,
                current_IsFar ? m_DifficultyData.farDistance : m_DifficultyData.nearDistance, relativeWorldXRange,
                relativeWorldZRange);
            var rightTopPosition = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset,
                current_IsFar ? m_DifficultyData.farDistance : m_DifficultyData.nearDistance, relativeWorldXRange,
                relativeWorldZRange);

            return ExtraTool.RandomPosition(leftBottomPosition, rightTopPosition);
        }

        private void ResetTarget()
        {
            // This clears curTarget and schedules nothing, unlike DestroyShootTarget.
            if (curTarget != null)
            {
                curTarget.IsRunning = false;
                UnityEngine.Object.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }
    }
}
