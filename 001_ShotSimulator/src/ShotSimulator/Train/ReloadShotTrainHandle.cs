/*
 * Runs a reload drill in which one sphere target at a time is spawned at a random point. Each
 * target gets its own timeout timer. Clicks that hit add a base score plus a streak bonus and
 * spawn the next target once the hit one has no health left; misses and timeouts reset the streak
 * and subtract a penalty. Under a number-based finish, each destroyed or timed-out target lowers
 * CurrentNumber, and spawning stops at zero. Reload time is the task timer's countdown measured
 * between SeparationMagazine and the following ReloadMagazine, and the totals it produces are
 * turned into result metrics in CalculateTrainResult.
 */
using ShotSimulator.Target;
using ShotSimulator.Tool;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 
    /// 换弹训练
    /// 
    /// 训练规则:
    /// 在指定时间中，出现静态球体（60、50、40），当命中随机位置物体时输出成绩:
    /// 得分规则:
    /// 第一次射击成绩=10
    /// 第二次射击起成绩=10+（m-1）×10%×10(m为连续击中数量)
    /// </summary>
    public class ReloadShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// Most recently spawned target; the timeout path and ResetTarget destroy it through this
        /// reference.
        /// </summary>
        private SphereShotTarget curTarget;
        private Info.ReloadShotTrainInfoDifficultyData m_DifficultyData;
        private Info.ReloadShotTrainScoreData m_ScoreData;
        /// <summary>
        /// Per-target timeout task; it is null whenever no target is being timed, which lets
        /// pause/continue and removal skip it.
        /// </summary>
        private TimeTask m_ObserveTimer;

        /// <summary>
        /// Every assignment through these properties republishes Precision, which is why ResetTrain
        /// writes the backing fields directly to clear them without publishing.
        /// </summary>
        private double TotalHitNum { get { return m_TotalHitNum; } set { m_TotalHitNum = value; UpdatePrecision(); } }
        private double m_TotalHitNum;
        private double MissHitNum { get { return m_MissHitNum; } set { m_MissHitNum = value; UpdatePrecision(); } }
        private double m_MissHitNum;

        private double totalKillNum;
        private double totalTargetNum;
        /// <summary>
        /// Sum of seconds spent between magazine separation and reload; it is divided by reloadNums
        /// to give the average reload time.
        /// </summary>
        private double totalReloadTime;
        private double reloadNums;
        public ReloadShotTrainHandle(BaseTrainCallBack callBack, Info.BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            // Any click on the target layer arrives in OnShottedTargetEvent, with a null target
            // standing for a shot that missed.
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);
            this.m_DifficultyData = info.GetDifficultyData<Info.ReloadShotTrainInfoDifficultyData>(difficultyType);
            this.m_ScoreData = info.GetScoreData<Info.ReloadShotTrainScoreData>(difficultyType);
        }
                
        protected override void ResetTrain()
        {
            // The live target and its timer are torn down so that a leftover timeout cannot fire
            // into a fresh session.
            ResetTarget();
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            totalKillNum = 0;
            totalTargetNum = 0;
            totalReloadTime = 0;
            reloadNums = 0;

            separationMagazineTime = 0;

            TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            // The first target is spawned only after base.StartTrain, because GenerateShotTarget
            // returns early while IsRunning is false.
            GenerateShotTarget();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            // The timeout timer is paused alongside the session so that a target does not expire
            // while the drill is paused.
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
            SetResultMetricsDataValue(Info.MetricsType.Target, totalTargetNum);
            // Elapsed session time divided by kills, e.g. delay 60, remaining 20 and 10 kills
            // gives 4 seconds per kill.
            SetResultMetricsDataValue(Info.MetricsType.TimeToKill, System.Math.Round((m_TaskTimer.delay - m_TaskTimer.remainingTime) / (double)totalKillNum, 2));
            // Average reload time, e.g. three reloads totalling 4.5 seconds gives 1.5.
            SetResultMetricsDataValue(Info.MetricsType.ReloadTime, System.Math.Round((totalReloadTime) / (double)reloadNums, 2));
            SetResultMetricsDataValue(Info.MetricsType.KillTotal, totalKillNum);
        }

        /// <summary>
        /// Hit ratio rounded to two places, e.g. 3 hits and 1 miss gives 0.75; with no shots it
        /// publishes 0.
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

        public override void SeparationMagazine()
        {
            base.SeparationMagazine();

            // The task timer counts down, so the remaining time is recorded here and subtracted
            // from on reload.
            separationMagazineTime = m_TaskTimer.remainingTime;
        }

        public override void ReloadMagazine()
        {
            base.ReloadMagazine();
            // Separation at 50 seconds remaining and reload at 48.2 adds 1.8 seconds.
            totalReloadTime += separationMagazineTime - m_TaskTimer.remainingTime;
            reloadNums++;
        }

        void OnShottedTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                int baseScore = m_ScoreData.baseScore;
                // The bonus uses the streak count from before this hit, e.g. base 10, comboMul 0.1
                // and two earlier hits gives ceil(2) = 2, for 12 in total.
                int comboScore = Mathf.CeilToInt(baseScore * comboNums * m_ScoreData.comboMul);

                IncreaseScore(baseScore + comboScore);

                ++comboNums;
                ++totalKillNum;
                ++TotalHitNum;
                // The hit target's timer is cancelled before any respawn, and GenerateShotTarget
                // then starts a new one.
                TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
                m_ObserveTimer = null;
                var controlTarget = target as SphereShotTarget;
                // Only a target with no health left is destroyed and replaced; if one survives the
                // click it stays without a timeout.
                if (controlTarget.CurHealth <= 0)
                {
                    DestroyShootTarget(controlTarget);
                    if (m_TrainTaskFinishType == Info.TrainTaskFinishType.Number)
                    {
                        --CurrentNumber;
                        if (CurrentNumber <= 0)
                        {
                            // Returning here leaves no target on screen once the required number
                            // has been used up.
                            return;
                        }
                    }

                    GenerateShotTarget();
                }
            }
            else
            {
                ++MissHitNum;
                comboNums = 0;
                // 计算射击失败成绩
                int missScore = Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.missPunitiveMul) + Random.Range(-3, 3);
                IncreaseScore(missScore * (-1));
            }
        }

        [ContextMenu("生成射击目标")]
        void GenerateShotTarget()
        {
            // Callbacks that arrive after the session has stopped create no new target.
            if (!IsRunning)
            {
                return;
            }

            var aimPointPrefab = Resources.Load<GameObject>("Prefabs/SphereTarget");
            var spawnAimPoint = GameObject.Instantiate<GameObject>(aimPointPrefab);
            curTarget = spawnAimPoint.GetComponent<SphereShotTarget>();
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = Screen.ScreenEffectManager.GetInstance().GetTargetColor();
            // The target is set up with health 1, is damaged by clicks and does not move.
            curTarget.Init(1, ReduceHealthTriggerType.OnClick, false, ReduceHealthType.Per, MotionType.None, RandomPosition());
            curTarget.IsRunning = true;
            // The timer runs once after the difficulty's duration and calls ObserveTimerTimeOut if
            // the target has not been hit by then.
            m_ObserveTimer = TimerSystem.GetInstance().AddTimeTask(ObserveTimerTimeOut, m_DifficultyData.duration, 1);

            ++totalTargetNum;
            StartBestHitTimer();

        }

        void ObserveTimerTimeOut()
        {
            comboNums = 0;
            int overTimeScore = Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.timeOutPunitiveMul) + Random.Range(-3, 3);
            IncreaseScore(overTimeScore * (-1));
            m_ObserveTimer = null;
            // The expired target is destroyed before the count check, so reaching zero leaves the
            // field empty.
            ResetTarget();
            if (m_TrainTaskFinishType == Info.TrainTaskFinishType.Number)
            {
                --CurrentNumber;
                if (CurrentNumber <= 0)
                {
                    return;
                }
            }

            GenerateShotTarget();
        }


        Vector3 RandomPosition()
        {
            Vector2 horizontalOffset = Vector2.zero;
            Vector2 verticalOffset = Vector2.zero;

            // Each difficulty widens the spawn area; any other difficulty value keeps zero
            // offsets.
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    horizontalOffset = new Vector2(-4f, 4f);
                    verticalOffset = new Vector2(-1.5f, 1.5f);
                    break;
                case DifficultyType.Advance:
                    horizontalOffset = new Vector2(-8f, 8f);
                    verticalOffset = new Vector2(-1.5f, 3.5f);
                    break;
                case DifficultyType.Professional:
                    horizontalOffset = new Vector2(-8f, 8f);
                    verticalOffset = new Vector2(-1.5f, 5f);
                    break;
            }

            // Screen corners for the sphere are projected at the difficulty's distance and widened
            // by the offsets, and a random point between the two corners is returned.
            var leftBottom = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset, m_DifficultyData.distance, horizontalOffset, verticalOffset);
            var rightTop = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset, m_DifficultyData.distance, horizontalOffset, verticalOffset);

            return ExtraTool.RandomPosition(leftBottom, rightTop);
        }

        void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                GameObject.Destroy(target.gameObject);
            }
        }

        void ResetTarget()
        {
            if (curTarget != null)
            {
                GameObject.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }
    }
}
