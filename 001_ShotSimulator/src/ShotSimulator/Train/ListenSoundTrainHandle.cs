/*
 * Runs a sound-reaction drill made of rounds. After a random 1–5 s delay a gunshot plays, and the
 * player has 3 s to click. A click while the shot is live counts as a hit, scored by how fast it
 * came, and starts the next round. A click at any other time is a false alarm that costs points.
 * If nobody clicks within 3 s, the round is logged as a timeout and the next round begins. In
 * Number mode, rounds stop being scheduled once CurrentNumber reaches zero.
 */
using ShotSimulator.Target;
using ShotSimulator.Train.Info;
using System;
using UnityEngine;
using ShotSimulator.Tool;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 听声辨位
    /// </summary>
    public class ListenSoundTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// 开枪声间隔定时器
        /// </summary>
        private TimeTask m_IntervalTimer;
        /// <summary>
        /// 听声响应定时器，用来响应玩家没有及时点击的情况
        /// </summary>
        private TimeTask m_ObserveTimer;
        /// <summary>
        /// 难度数据
        /// </summary>
        private ListenSoundTrainInfoDifficultyData m_DifficultyData;
        /// <summary>
        /// 分数数据
        /// </summary>
        private ListenSoundTrainScoreData m_ScoreData;
        /// <summary>
        /// 计算公式
        /// </summary>
        float scoreFormulaK;
        float scoreFormulaB;
        /// <summary>
        /// 枪声是否响起
        /// </summary>
        private bool isGunshot;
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
        /// Rounds that ended with no click within 3 s; they share the ReactionTime denominator with
        /// hits.
        /// </summary>
        private double m_TimeoutNum;

        /// <summary>
        /// Sum of reaction seconds for all hits, plus 3 s for every timeout.
        /// </summary>
        private float totaleObserveTime;
        /// <summary>
        /// The task timer's remaining time at the moment the gunshot played. Subtracting the
        /// current remaining time from it gives the seconds since the shot.
        /// </summary>
        private float gunSoundTime;
        public ListenSoundTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);

            m_DifficultyData = info.GetDifficultyData<ListenSoundTrainInfoDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<ListenSoundTrainScoreData>(m_DifficultyType);
            // K and B define a line from bestBaseScore at 0 s down to commonBaseScore at 1 s. For
            // example, best 100 and common 50 give K = -50 and B = 100.
            scoreFormulaK = (m_ScoreData.bestBaseScore - m_ScoreData.commonBaseScore) / (0 - 1);
            scoreFormulaB = m_ScoreData.bestBaseScore;
        }
        protected override void ResetTrain()
        {
            isGunshot = false;
            gunSoundTime = 0;
            m_MissHitNum = 0;
            m_TotalHitNum = 0;
            m_TimeoutNum = 0;
            totaleObserveTime = 0;

            // Removes both timers so that no sound or timeout fires after a reset.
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
            // Reaction time averages over valid hits and unanswered rounds, since unanswered rounds
            // also add 3 s to the total.
            SetResultMetricsDataValue(MetricsType.ReactionTime, Math.Round(totaleObserveTime / (TotalHitNum + m_TimeoutNum), 2));
            SetResultMetricsDataValue(MetricsType.FalseAlarms, MissHitNum);
        }
        /// <summary>
        /// Only the isGunshot flag decides between a hit and a false alarm; the clicked target is
        /// not examined.
        /// </summary>
        private void OnShottedTargetEvent(BaseShotTarget target)
        {
            // 击中靶子
            if (isGunshot)
            {
                TotalHitNum++;
                // Example: a shot played at 45.0 s remaining and clicked at 44.4 s remaining gives
                // shotSec = 0.6.
                float shotSec = gunSoundTime - m_TaskTimer.remainingTime;
                totaleObserveTime += shotSec;
                if (shotSec <= 1)
                {
                    // With K = -50 and B = 100, a shotSec of 0.6 gives ceil(70) = 70 before the
                    // combo bonus.
                    int baseScore = Mathf.CeilToInt(shotSec * scoreFormulaK + scoreFormulaB);
                    int comboScore = Mathf.CeilToInt(baseScore * comboNums * m_ScoreData.comboMul);
                    IncreaseScore(baseScore + comboScore);
                    comboNums++;
                }
                else
                {
                    // Reactions slower than 1 s earn the flat commonBaseScore and break the combo.
                    comboNums = 0;
                    IncreaseScore(m_ScoreData.commonBaseScore);
                }

                // In Number mode each answered round uses up one of CurrentNumber. At zero no new
                // round is scheduled.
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
                // A false alarm costs the full best score and leaves the combo untouched.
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
        private void StartNewRound()
        {
            isGunshot = false;
            // Removing the observe timer here stops a round that was already answered from also
            // being counted as a timeout.
            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
            MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(m_IntervalTimer);
            // The wait before the next gunshot is drawn at random between 1 and 5 s.
            m_IntervalTimer = MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(IntervalTimerTimeOut, UnityEngine.Random.Range(1.0f, 5.0f));
        }
        private void IntervalTimerTimeOut()
        {
            m_IntervalTimer = null;
            MonoSingleton<SoundManager>.GetInstance().SetSoundEffectsVolume(m_DifficultyData.volume);
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Audio/GunShot/Pistol_01_Fire_01_SFX", false);
            gunSoundTime = m_TaskTimer.remainingTime;
            isGunshot = true;

            // Opens the 3 s response window; ObserveTimerTimeOut runs if no click arrives first.
            m_ObserveTimer = MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(ObserveTimerTimeOut, 3f);
        }
        private void ObserveTimerTimeOut()
        {
            comboNums = 0;
            // Adds a flat 3 s so that unanswered rounds raise the average reaction time.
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
