/*
 * Runs a pistol sniping drill with one sphere target at a time, viewed through a SnipeCamera child
 * of the main camera. Targets alternate between the screen centre at the difficulty distance and a
 * random spot. A kill spawns the next target, while a 5 s observe timer replaces an unkilled one
 * and deducts a time penalty. Clicks come back through OnClickTargetEvent, registered in the
 * constructor, which updates score, combo, hits and misses; every hit or miss write republishes
 * precision. ResetTrain clears the counters and the target, and CalculateTrainResult turns them
 * into kill metrics.
 */
using ShotSimulator.Screen;
using System;
using UnityEngine;
using ProjectBase.Event;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 手枪狙击训练 
    /// </summary>
    public class PistolSniperTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// Looked up in the constructor, so the main camera must have a child named SnipeCamera.
        /// The camera is shown from PrepareTrain until the next ResetTrain.
        /// </summary>
        private Camera shiperCamera;
        //当前目标点
        private SphereShotTarget curTarget;

        private PistolSniperTrainInfoDifficultyData m_DifficultyData;

        private PistolSniperTrainScoreData m_ScoreData;

        /// <summary>
        /// Set by each GenerateShotTarget call, and cleared when it fires, on a kill and in
        /// ResetTrain.
        /// </summary>
        private TimeTask m_ObserveTimer;

        //当前回合
        private int roundIndex;
        /// <summary>
        /// Hit and miss writes go through these setters, so precision is republished each time.
        /// </summary>
        private double TotalHitNum
        {
            get => m_TotalHitNum;
            set
            {
                m_TotalHitNum = value;
                UpdatePrecision();
            }
        }
        private double MissHitNum
        {
            get => m_MissHitNum;
            set
            {
                m_MissHitNum = value;
                UpdatePrecision();
            }
        }

        //命中次数
        private double m_TotalHitNum;
        //未命中次数
        private double m_MissHitNum;
        private double totalKillNums;
        private double totalTargetNums;

        public PistolSniperTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : 
            base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnClickTargetEvent);

            // The difficulty and score tables are read once, for the difficulty given at
            // construction.
            m_DifficultyData = info.GetDifficultyData<PistolSniperTrainInfoDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<PistolSniperTrainScoreData>(m_DifficultyType);
            
            shiperCamera = Camera.main.transform.Find("SnipeCamera").GetComponent<Camera>();
        }

        private void GenerateShotTarget()
        {
            roundIndex++;
            // roundIndex is 1 right after a reset, so the first target sits at the centre, the
            // second at a random spot, and so on alternately.
            Vector3 targetPos = roundIndex % 2 == 1 ? new Vector3(0, 0, m_DifficultyData.distance) : RandomPosition();
            GameObject targetGo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            curTarget = targetGo.GetComponent<SphereShotTarget>();
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = ScreenEffectManager.GetInstance().GetTargetColor();
            curTarget.onHoveringColor = Color.red;

            curTarget.Init(1, ReduceHealthTriggerType.OnClick, false, ReduceHealthType.Per, MotionType.None, targetPos, null, 1f);

            curTarget.IsRunning = true;
            // Counts every spawned target, including ones replaced after a timeout.
            totalTargetNums++;

            //5s内未击中,会移动位置
            m_ObserveTimer = TimerSystem.GetInstance().AddTimeTask(ObserveTimerTimeOut, 5, 1);

            // A hit within 0.8 s of the spawn earns the best-hit bonus.
            StartBestHitTimer();
        }

        //观察计时器时间到了（通常是5s）
        private void ObserveTimerTimeOut()
        {
            //连击数重置为0
            comboNums = 0;

            //扣分，扣分方式为 基础分数 * 未击中惩罚系数  => 扣的分数可能为负数？
            int score = Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.outTimePunitiveMul) + UnityEngine.Random.Range(-3, 3);
            // Random.Range with int arguments excludes the upper bound, so the offset runs from -3
            // to 2. For example, baseScore 10 and outTimePunitiveMul 0.5 give 5 plus the offset, a
            // deduction of 2 to 7.
            IncreaseScore(score * -1);

            // Cleared before GenerateShotTarget assigns a new timer, since this one has already
            // fired.
            m_ObserveTimer = null;
            //销毁一次目标，移动位置，重新创建新的目标
            DestroyShootTarget(curTarget);

            GenerateShotTarget();
        }

        //生成随机位置，射程
        private Vector3 RandomPosition()
        {
            Vector2 horizontalRange = Vector2.zero;
            Vector2 verticalRange = Vector2.zero;
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    horizontalRange = new Vector2(-12, 12);
                    verticalRange = new Vector2(-1.5f, 10);
                    break;
                case DifficultyType.Advance:
                    horizontalRange = new Vector2(-12, 12);
                    verticalRange = new Vector2(-1.5f, 12);
                    break;
                case DifficultyType.Professional:
                    horizontalRange = new Vector2(-12, 12);
                    verticalRange = new Vector2(-1.5f, 15);
                    break;
                default:
                    break;
            }
            // These 0.4–0.6 fractions of the screen are passed to ExtraTool as the spawn area. An
            // unlisted difficulty leaves both ranges at zero.
            Vector2 screenLeftBottomOffset = new Vector2(0.4f, 0.4f);
            Vector2 screenRightTopOffset = new Vector2(0.6f, 0.6f);

            Vector3 screenLeftBottomPos = ExtraTool.GetScreenOffsetPosition(screenLeftBottomOffset, m_DifficultyData.distance, horizontalRange, verticalRange);
            Vector3 screenRightTopPos = ExtraTool.GetScreenOffsetPosition(screenRightTopOffset, m_DifficultyData.distance, horizontalRange, verticalRange);

            return ExtraTool.RandomPosition(screenLeftBottomPos, screenRightTopPos);
        }

        //重置目标点位 ，重置当前回合
        private void ResetTarget()
        {
            if (curTarget != null)  
            {
                curTarget.IsRunning = false;
                UnityEngine.Object.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }

        //销毁目标的射击点
        private void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                target.IsRunning = false;
                UnityEngine.Object.Destroy(target.gameObject);
            }
        }

        //同步子弹精准（命中率）
        private void UpdatePrecision()
        {
            // Hit ratio rounded to two decimals; for example, 7 hits and 2 misses give 0.78.
            SetResultMetricsDataValue(MetricsType.Precision, Math.Round(TotalHitNum / (TotalHitNum + MissHitNum), 2));
        }

        #region 继承自BaseTrainHandle

        protected override void ResetTrain()
        {
            ResetTarget();
            TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
            roundIndex = 0;
            // The backing fields are written directly to skip the setters, so no Precision update
            // is published during a reset.
            this.m_TotalHitNum = 0;
            this.m_MissHitNum = 0;
            this.totalKillNums = 0;
            this.totalTargetNums = 0;
            // This also runs from CompleteTrain and ExitTrain, hiding the sniper view when the
            // session ends.
            shiperCamera.gameObject.SetActive(false);
        }

        public override void PrepareTrain()
        {
            base.PrepareTrain();
            // Enabled after base.PrepareTrain, because its ResetTrain call hides the camera.
            shiperCamera.gameObject.SetActive(true);

        }

        public override void StartTrain()
        {
            base.StartTrain();
            // Spawns only after base.StartTrain has set IsRunning, the timers and the ammo.
            GenerateShotTarget();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            // Relies on StartTrain having spawned curTarget.
            curTarget.IsRunning = false;
            if( m_ObserveTimer != null)
            {
                m_ObserveTimer.pause = true;
            }
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();
            curTarget.IsRunning = true;
            if (m_ObserveTimer != null)
            {
                m_ObserveTimer.pause = false;
            }
        }

        public override void CalculateTrainResult()
        {
            //击杀时间  时长/击杀数
            double killTime = 999;   
            // With no kills TimeToKill stays 999. For example, a duration of 60 with 12 kills
            // gives TimeToKill 5 and Kill_Sec 0.2.
            if(totalKillNums != 0)
            {
                killTime = Math.Round(TrainInfo.duration / totalKillNums, 2);
            }
            SetResultMetricsDataValue(MetricsType.Kill_Sec, Math.Round(totalKillNums / TrainInfo.duration, 2));
            SetResultMetricsDataValue(MetricsType.KillTotal, totalKillNums);
            SetResultMetricsDataValue(MetricsType.TimeToKill, killTime);
            SetResultMetricsDataValue(MetricsType.Target, totalTargetNums);
        }

        private void OnClickTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                SphereShotTarget sphereTarget = target as SphereShotTarget;
                if (sphereTarget != null)
                {
                    // The combo bonus uses the streak count from before this hit, so the first hit
                    // in a streak gets none. For example, baseScore 10, comboNums 2 and comboMul
                    // 0.1 add 2.
                    int comboScore = Mathf.CeilToInt(m_ScoreData.baseScore * comboNums * m_ScoreData.comboMul);     //连击分数
                    int bestHitScore = m_IsBestHit ? Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.bestHitMul) : 0;        //最佳连击的分数 

                    IncreaseScore(m_ScoreData.baseScore + comboScore + bestHitScore);

                    comboNums++;

                    //击杀
                    if(sphereTarget.CurHealth <= 0)
                    {
                        // A kill ends the round: the observe timer is removed so it cannot replace
                        // the next target.
                        totalKillNums++;

                        TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
                        m_ObserveTimer = null;

                        DestroyShootTarget(sphereTarget);
                        GenerateShotTarget();                           //没有通过也没有失败，只有击中和未击中
                    }
                }
                // Counted for any non-null target, including one that is not a SphereShotTarget.
                TotalHitNum++;
            }
            else
            {
                //没有击中
                MissHitNum++;
                // A miss ends the combo and deducts ceil(baseScore × missPunitiveMul).
                comboNums = 0;

                int punitScore = Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.missPunitiveMul);
                IncreaseScore(punitScore * -1);
            }
        }

        #endregion
    }
}
