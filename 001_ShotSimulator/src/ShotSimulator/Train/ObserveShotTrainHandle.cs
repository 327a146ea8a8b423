/*
 * Runs a visual-reaction drill made of rounds. After a random 1–5 s delay a sphere appears at a
 * random spot within a difficulty-dependent screen box, and the player has 3 s to click. A click
 * while the sphere is present counts as a hit, scored by speed, and starts the next round, which
 * removes the sphere. A click at any other time is a false alarm that costs points. If nobody
 * clicks within 3 s, the round is logged as a timeout and a new round begins. In Number mode the
 * drill stops scheduling rounds once CurrentNumber reaches zero.
 */
using ShotSimulator.Screen;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;
using System;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 观察射击
    /// </summary>
    public class ObserveShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// 当前目标
        /// </summary>
        private SphereShotTarget curTarget;
        /// <summary>
        /// 出现间隔定时器
        /// </summary>
        private TimeTask m_IntervalTimer;
        /// <summary>
        /// 出现响应定时器，用来响应玩家没有及时点击的情况
        /// </summary>
        private TimeTask m_ObserveTimer;
        /// <summary>
        /// 目标是否出现
        /// </summary>
        private bool isTargetAppears;
        /// <summary>
        /// 难度数据
        /// </summary>
        private ObserveShotTrainDifficultyData m_DifficultyData;
        /// <summary>
        /// 分数数据
        /// </summary>
        private ObserveShotTrainScoreData m_ScoreData;
        /// <summary>
        /// 计算公式
        /// </summary>
        float scoreFormulaK;
        /// <summary>
        /// Together with scoreFormulaK, this forms the linear speed score built in the constructor.
        /// </summary>
        float scoreFormulaB;
        private double TotalHitNum
        {
            get { return m_TotalHitNum; }
            set 
            { 
                m_TotalHitNum = value;
                UpdatePrecision();
            }
        }
        private double MissHitNum
        {
            get { return m_MissHitNum; }
            set
            {
                m_MissHitNum = value;
                UpdatePrecision();
            }
        }
        private double m_TotalHitNum;
        private double m_MissHitNum;
        /// <summary>
        /// Rounds that ended with no click within 3 s.
        /// </summary>
        private double m_TimeoutNum;

        /// <summary>
        /// Sum of reaction seconds for all hits, plus 3 s for every timeout.
        /// </summary>
        private float totaleObserveTime;
        /// <summary>
        /// The task timer's remaining time when the sphere appeared. Subtracting the current
        /// remaining time from it gives the reaction time.
        /// </summary>
        private float gunSoundTime;
        public ObserveShotTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);

            m_DifficultyData = info.GetDifficultyData<ObserveShotTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<ObserveShotTrainScoreData>(m_DifficultyType);
            // Produces a line from bestBaseScore at 0 s down to commonBaseScore at 1 s. For
            // example, best 80 and common 40 give K = -40 and B = 80.
            scoreFormulaK = (m_ScoreData.bestBaseScore - m_ScoreData.commonBaseScore) / (0 - 1);
            scoreFormulaB = m_ScoreData.bestBaseScore;
        }
        protected override void ResetTrain()
        {
            // Destroys any sphere still showing, then cancels both timers so that nothing spawns
            // or times out afterwards.
            ResetTarget();
            isTargetAppears = false;
            gunSoundTime = 0;
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            m_TimeoutNum = 0;
            totaleObserveTime = 0;

            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_IntervalTimer);
            m_IntervalTimer = null;
            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
        }
        public override void StartTrain()
        {
            base.StartTrain();

            // 开始生成目标
            StartNewRound();
        }
        public override void PauseTrain()
        {
            base.PauseTrain();
            if (m_IntervalTimer != null)
            {
                m_IntervalTimer.pause = true;
            }
            if (m_ObserveTimer != null)
            {
                m_ObserveTimer.pause = true;
            }
        }
        public override void ContinueTrain()
        {
            base.ContinueTrain();
            if (m_IntervalTimer != null)
            {
                m_IntervalTimer.pause = false;
            }
            if (m_ObserveTimer != null)
            {
                m_ObserveTimer.pause = false;
            }
        }
        public override void CalculateTrainResult()
        {
            // Unanswered targets also add 3 s to the total, so they count in the average.
            SetResultMetricsDataValue(MetricsType.ReactionTime, Math.Round(totaleObserveTime / (TotalHitNum + m_TimeoutNum), 2));
            // False alarms are clicks made while no sphere was showing.
            SetResultMetricsDataValue(MetricsType.FalseAlarms, MissHitNum);
        }
        /// <summary>
        /// Only isTargetAppears decides the outcome; any click while the sphere is up counts,
        /// whatever was clicked.
        /// </summary>
        private void OnShottedTargetEvent(BaseShotTarget target)
        {
            // 如果目标还在才射击，就是有效射击，否则判为虚警
            if (isTargetAppears)
            {
                TotalHitNum++;
                // Example: the sphere appears at 30.0 s remaining and is clicked at 29.5 s
                // remaining, so shotSec = 0.5.
                float shotSec = gunSoundTime - m_TaskTimer.remainingTime;
                totaleObserveTime += shotSec;
                if (shotSec <= 1)
                {
                    // With K = -40 and B = 80, a shotSec of 0.5 gives ceil(60) = 60, before the
                    // combo bonus is added.
                    int baseScore = Mathf.CeilToInt(shotSec * scoreFormulaK + scoreFormulaB);
                    int comboScore = Mathf.CeilToInt(baseScore * comboNums * m_ScoreData.comboMul);
                    IncreaseScore(baseScore + comboScore);
                    comboNums++;
                }
                else
                {
                    comboNums = 0;
                    IncreaseScore(m_ScoreData.commonBaseScore);
                }

                // In Number mode each answered round uses up one of CurrentNumber. At zero the
                // method returns before a new round is scheduled.
                if (m_TrainTaskFinishType == TrainTaskFinishType.Number)
                {
                    CurrentNumber--;
                    if (CurrentNumber <= 0)
                    {
                        return;
                    }
                }
                StartNewRound();
            }
            else
            {
                MissHitNum++;
                // A false alarm subtracts the full best score and does not touch the combo.
                IncreaseScore(m_ScoreData.bestBaseScore * -1);
            }
        }
        private void UpdatePrecision()
        {
            var totalhitNum = TotalHitNum + MissHitNum;
            if (totalhitNum != 0)
            {
                var precision = Math.Round(TotalHitNum / totalhitNum, 2);
            }
        }
        private void GenerateShotTarget()
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            curTarget = go.GetComponent<SphereShotTarget>();
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = MonoSingleton<ScreenEffectManager>.GetInstance().GetTargetColor();
            // The sphere uses a None health trigger, so a click registers through the shot handler
            // without reducing the sphere's health.
            curTarget.Init(1, ReduceHealthTriggerType.None, false, ReduceHealthType.Per, MotionType.None, RandomPosition(), null, 5f);

            curTarget.IsRunning = true;
        }
        private Vector3 RandomPosition()
        {
            // 根据不同的难度限制生成范围
            Vector2 xRandRange = Vector2.zero;
            Vector2 yRandRange = Vector2.zero;
            // Any other difficulty value leaves both ranges at zero.
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    xRandRange = new Vector2(-4, 4);
                    yRandRange = new Vector2(-1.5f, 1.5f);
                    break;
                case DifficultyType.Advance:
                    xRandRange = new Vector2(-8, 8);
                    yRandRange = new Vector2(-1.5f, 3.5f);
                    break;
                case DifficultyType.Professional:
                    xRandRange = new Vector2(-8, 8);
                    yRandRange = new Vector2(-1.5f, 5f);
                    break;
            }
            // 因为默认尺寸1m的球体在世界坐标5m即屏幕中刚好是屏幕1/4大小，所以距离以5为标准长度
            Vector3 leftBottomPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset, m_DifficultyData.distance, xRandRange, yRandRange);
            Vector3 rightTopPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset, m_DifficultyData.distance, xRandRange, yRandRange);
            // Only one sphere exists at a time, so the position is drawn between the two corners
            // without an overlap test.
            return ExtraTool.RandomPosition(leftBottomPos, rightTopPos);
        }
        private void StartNewRound()
        {
            // Starting a round removes the previous sphere, whether it was hit or timed out.
            ResetTarget();
            isTargetAppears = false;

            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_IntervalTimer);
            // Cancels any pending timers, then schedules the next appearance after a random 1–5 s.
            m_IntervalTimer = MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(IntervalTimerTimeOut, UnityEngine.Random.Range(1.0f, 5.0f));
        }
        private void IntervalTimerTimeOut()
        {
            m_IntervalTimer = null;
            // The sphere is created before the time stamp and flag are set, so it is already on
            // screen when a click is counted as a hit.
            GenerateShotTarget();
            gunSoundTime = m_TaskTimer.remainingTime;
            isTargetAppears = true;

            m_ObserveTimer = MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(ObserveTimerTimeOut, 3f);
        }
        private void ResetTarget()
        {
            if (curTarget != null)
            {
                curTarget.IsRunning = false;
                GameObject.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }
        private void ObserveTimerTimeOut()
        {
            comboNums = 0;
            // Adds a flat 3 s so that missed appearances raise the average reaction time.
            totaleObserveTime += 3;
            m_TimeoutNum++;
            m_ObserveTimer = null;
            if (m_TrainTaskFinishType == TrainTaskFinishType.Number)
            {
                CurrentNumber--;
                if (CurrentNumber <= 0)
                {
                    return;
                }
            }
            StartNewRound();
        }
    }
}
