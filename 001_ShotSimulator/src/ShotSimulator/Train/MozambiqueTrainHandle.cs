/*
 * Runs a training round against one humanoid target at a time, split into body parts.
 * GenerateShotTarget places the humanoid at a random position for the difficulty and starts a
 * 5-second observe timer. The target leaves either when it is killed or when that timer fires, and
 * in both cases DestroyShootTarget schedules the next spawn 3 seconds later through the interval
 * timer. OnShottedTargetEvent scores each shot from the target's health: it rewards normal hits
 * and penalises false hits and misses. Kills whose part-hit order is body, body, head are also
 * counted separately. The two timer fields are the state that PauseTrain, ContinueTrain and
 * ResetTrain act on.
 */
using System;
using System.Collections.Generic;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// Mozambique训练模式
    /// </summary>
    public class MozambiqueTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// 当前生成的目标
        /// </summary>
        private MozambiqueHumanoidShotTarget curTarget;

        /// <summary>
        /// 难度数据
        /// </summary>
        private MozambiqueTrainDifficultyData m_DifficultyData;

        /// <summary>
        /// 计分数据
        /// </summary>
        private MozambiqueTrainScoreData m_ScoreData;

        /// <summary>
        /// 观察定时器
        /// </summary>
        private TimeTask m_ObserveTimer;

        /// <summary>
        /// 间隔定时器
        /// </summary>
        private TimeTask m_IntervalTimer;

        /// <summary>
        /// 累计的命中数量
        /// </summary>
        private double TotalHitNum
        {
            get { return m_TotalHitNum;}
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
        /// Backing fields; ResetTrain zeroes these directly, so a reset publishes no Precision
        /// value.
        /// </summary>
        private double m_TotalHitNum;
        private double m_MissHitNum;

        /// <summary>
        /// 本轮总击杀目标数量
        /// </summary>
        private double totalKillNums;

        /// <summary>
        /// Mozambique击杀数量
        /// </summary>
        private double mozambiqueKillNums;

        public MozambiqueTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info,difficultyType)
        {
            this.SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);
            this.m_DifficultyData = info.GetDifficultyData<MozambiqueTrainDifficultyData>(m_DifficultyType);
            this.m_ScoreData = info.GetScoreData<MozambiqueTrainScoreData>(m_DifficultyType);
        }

        protected override void ResetTrain()
        {
            ResetTarget();
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            totalKillNums = 0;
            mozambiqueKillNums = 0;
            
            // Both timers are removed from the shared TimerSystem so that neither can fire into
            // the next round and spawn or penalise a target.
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
            // A timer field is null once it has fired or been removed, so only a timer that is
            // still pending gets paused.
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
            // VisualMemory reports the kills that matched the body, body, head order. Example: in
            // a 60-second round with 20 kills and 50 shots, Kill_Sec is 0.33, TimeToKill is 3 and
            // ShotsPerKill is 2.5.
            SetResultMetricsDataValue(MetricsType.VisualMemory, this.mozambiqueKillNums);
            SetResultMetricsDataValue(MetricsType.Kill_Sec, Math.Round(this.totalKillNums / TrainInfo.duration, 2));
            SetResultMetricsDataValue(MetricsType.KillTotal, this.totalKillNums);
            SetResultMetricsDataValue(MetricsType.TimeToKill, Math.Round(TrainInfo.duration / this.totalKillNums, 2));
            SetResultMetricsDataValue(MetricsType.ShotsPerKill, Math.Round((this.TotalHitNum + this.MissHitNum) / this.totalKillNums, 2));
        }

        /// <summary>
        /// 射击到目标
        /// </summary>
        /// <param name="target"></param>
        private void OnShottedTargetEvent(BaseShotTarget target)
        {
            // The base score is taken before anything else happens, from curTarget's current
            // health; for a miss, that health minus one is used.
            int currentBaseScore = this.GetCurrentBaseScore(target != null);
            if (target != null)
            {
                // Hits arrive on a body-part target, and DependTarget leads to the whole humanoid,
                // whose health and hit order decide the kill and the score.
                MozambiqueHumanoidShotTarget target_humanoidShotTarget = (target as HumanoidPartShotTarget).DependTarget as MozambiqueHumanoidShotTarget;
                if (target_humanoidShotTarget.Health <= 0)
                {
                    // 击杀
                    
                    totalKillNums++;
                    // A kill with exactly three part hits in the order body, body, head also
                    // counts as a Mozambique kill.
                    if (IsMozambiqueShotOrder(target_humanoidShotTarget.m_CauseHumanoidPartReduceHPOrder))
                    {
                        mozambiqueKillNums++;
                    }
                    // The observe timer is removed before the target is destroyed so it cannot
                    // also apply the timeout penalty; DestroyShootTarget then schedules the next
                    // spawn.
                    MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_ObserveTimer);
                    this.m_ObserveTimer = null;
                    this.DestroyShootTarget(target_humanoidShotTarget);
                }

                // Hits flagged isCurFalseHit still count toward TotalHitNum and precision, but
                // they take points off instead of adding them.
                TotalHitNum++;
                
                if(!target_humanoidShotTarget.isCurFalseHit)
                {
                    //正常命中
                    var bestHitScore = m_IsBestHit ? Mathf.CeilToInt(currentBaseScore * m_ScoreData.bestHitMul) : 0;
                    // Example: base 10 with bestHitMul 0.5 inside the best-hit window adds 10 +
                    // ceil(5) = 15.
                    IncreaseScore(currentBaseScore + bestHitScore);
                }
                else
                {
                    //错误命中
                    var falseScore = Mathf.CeilToInt(currentBaseScore * m_ScoreData.falsePunitiveMul)+UnityEngine.Random.Range(-2,2);
                    // The false-hit penalty is ceil(base × falsePunitiveMul) plus an integer
                    // jitter of -2 to 1.
                    IncreaseScore(falseScore*-1);
                }
                
                
                // The best-hit window restarts after every hit, a killing hit included.
                StartBestHitTimer();
            }
            else
            {
                // MISS
                this.MissHitNum++;
                // Example: base 10 and missPunitiveMul 0.5 give 5, plus a jitter of -3 to 2, so 2
                // to 7 points are taken off.
                var score = Mathf.CeilToInt(currentBaseScore * m_ScoreData.missPunitiveMul)+UnityEngine.Random.Range(-3,3);
                IncreaseScore(score*-1);
            }
        }

        /// <summary>
        /// 是否符合Mozambique标准射击
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool IsMozambiqueShotOrder(List<HumanoidPartType> order)
        {
            // Only a list of exactly three entries can match; null or any other length returns
            // false.
            if (order == null) return false;
            if (order.Count != 3) return false;
            return order[0] == HumanoidPartType.Body && order[1] == HumanoidPartType.Body &&
                   order[2] == HumanoidPartType.Head;
        }

        #region 计分

        private int GetCurrentBaseScore(bool isHit)
        {
            int score = 0;
            // A hit reads Health as it stands, while a miss or timeout looks one lower. Example: a
            // miss on a target at Health 3 looks up 2 and gives firstBaseScore; a hit at Health 1
            // gives secondBaseScore.
            var health = isHit ? this.curTarget.Health : this.curTarget.Health - 1;
            switch (health)
            {
                case 0:
                    // 彻底销毁得分
                    score = m_ScoreData.thirdBaseScore;
                    break;
                case 1:
                    // 第二次命中得分
                    score = m_ScoreData.secondBaseScore;
                    break;
                case 2:
                    score = m_ScoreData.firstBaseScore;
                    break;
                // Health above 2 or below 0 falls back to the first base score.
                default:
                    score = m_ScoreData.firstBaseScore;
                    break;
            }

            return score;
        }

        #endregion

        #region 目标控制

        private void GenerateShotTarget()
        {
            var shotTargetGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/MozambiqueHumanoidShotTarget"));
            // The spawned humanoid is turned 180 degrees about the y axis.
            shotTargetGO.transform.rotation = Quaternion.Euler(0,180,0);
            curTarget = shotTargetGO.GetComponent<MozambiqueHumanoidShotTarget>();
            curTarget.InitHumanoidShotTarget(3f, RandomPosition());
            curTarget.InitMozambiqueHumanoidShotTarget();
            // The player has 5 seconds before ObserveTimerTimeOut penalises and removes the
            // target.
            m_ObserveTimer = MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(ObserveTimerTimeOut, 5);
            StartBestHitTimer();
        }

        private void IntervalTimerTimeOut()
        {
            // The interval has elapsed, so the next humanoid is spawned along with a fresh observe
            // timer.
            GenerateShotTarget();
        }

        private void ObserveTimerTimeOut()
        {
            // The field is cleared first, so PauseTrain and ContinueTrain no longer touch the
            // fired timer.
            m_ObserveTimer = null;
            // The timeout penalty uses the health-minus-one base score times outTimePunitiveMul,
            // with a jitter of -2 to 1. Destroying the target then schedules the next one.
            var score = Mathf.CeilToInt(GetCurrentBaseScore(false) * m_ScoreData.outTimePunitiveMul)+UnityEngine.Random.Range(-2,2);
            IncreaseScore(score*-1);
            this.DestroyShootTarget(curTarget);
        }

        private Vector3 RandomPosition()
        {
            Vector2 defaultScreenLeftBottomOffset = Vector2.zero;
            Vector2 defaultScreenRightTopOffset = Vector2.zero;
            // The screen-fraction corners come from the difficulty data's own difficultyType,
            // while the world ranges below use m_DifficultyType. Any other difficulty leaves the
            // values at zero.
            switch (m_DifficultyData.difficultyType)
            {
                case DifficultyType.Standard:
                    // Standard keeps both corners at y 0, so positions vary only across 20% to 80%
                    // of the screen width.
                    defaultScreenLeftBottomOffset = new Vector2(0.2f, 0);
                    defaultScreenRightTopOffset = new Vector2(0.8f, 0);
                    break;
                case DifficultyType.Advance:
                    defaultScreenLeftBottomOffset = new Vector2(0.2f, 0.15f);
                    defaultScreenRightTopOffset = new Vector2(0.8f, 0.4f);
                    break;
                case DifficultyType.Professional:
                    defaultScreenLeftBottomOffset = new Vector2(0.2f, 0.15f);
                    defaultScreenRightTopOffset = new Vector2(0.8f, 0.6f);
                    break;
            }


            Vector2 absoluteWorldXRange = Vector2.zero;
            Vector2 absoluteWorldZRange = Vector2.zero;
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    absoluteWorldXRange = new Vector2(-3.5f, 3.5f);
                    // A z range of -1.8 to -1.8 pins Standard targets to one z value.
                    absoluteWorldZRange = new Vector2(-1.8f, -1.8f);
                    break;
                case DifficultyType.Advance:
                    absoluteWorldXRange = new Vector2(-5, 5);
                    absoluteWorldZRange = new Vector2(-1.8f, -1);
                    break;
                case DifficultyType.Professional:
                    absoluteWorldXRange = new Vector2(-8, 8);
                    absoluteWorldZRange = new Vector2(-1.8f, 0);
                    break;
            }

            // Both corners are projected with the difficulty's distance and the world ranges, and
            // the spawn point is drawn between them.
            Vector3 leftBottomPosition = ExtraTool.GetScreenOffsetPosition(defaultScreenLeftBottomOffset,
                m_DifficultyData.distance, absoluteWorldXRange, absoluteWorldZRange);
            Vector3 rightTopPosition = ExtraTool.GetScreenOffsetPosition(defaultScreenRightTopOffset,
                m_DifficultyData.distance, absoluteWorldXRange, absoluteWorldZRange);

            return ExtraTool.RandomPosition(leftBottomPosition, rightTopPosition);
        }

        private void DestroyShootTarget(HumanoidShotTarget target)
        {
            if (target != null)
            {
                UnityEngine.Object.Destroy(target.gameObject);
            }

            // Every removal, whether by kill or by timeout, schedules the next target 3 seconds
            // later; this happens even when target is null.
            this.m_IntervalTimer = MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(IntervalTimerTimeOut, 3);
        }

        private void ResetTarget()
        {
            // Unlike DestroyShootTarget, this clears curTarget and schedules no new spawn.
            if (curTarget != null)
            {
                UnityEngine.Object.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }

        #endregion

        /// <summary>
        /// 更新精准度
        /// </summary>
        private void UpdatePrecision()
        {
            // Precision is hits over hits plus misses, rounded to two decimals; 3 hits and 1 miss
            // give 0.75, and no shots give 0.
            var total = TotalHitNum + MissHitNum;
            double precision = 0;
            if (total != 0)
            {
                precision = Math.Round(TotalHitNum / total, 2);
            }

            SetResultMetricsDataValue(MetricsType.Precision, precision);
        }
    }
}
