/*
 * Runs a training round against one moving sphere at a time. GenerateShotTargets spawns the sphere
 * and gives it a path of 20 random points along one horizontal screen line. OnOnClickTargetEvent
 * scores each click and respawns the sphere once its health reaches zero. Hits and misses go
 * through properties whose setters recompute the Precision metric at once, while kills and spawned
 * targets are tallied for CalculateTrainResult. baseS carries the base score from one click to the
 * next and returns to the first-hit value on every spawn.
 */
using System;
using System.Collections.Generic;
using ShotSimulator.Screen;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 横向移动目标训练模式
    /// </summary>
    public class HorizontalMotionShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// 当前生成的目标
        /// </summary>
        private SphereShotTarget curTarget;

        /// <summary>
        /// 难度数据
        /// </summary>
        private HorizontalMotionShotTrainDifficultyData m_DifficultyData;

        /// <summary>
        /// 计分数据
        /// </summary>
        private HorizontalMotionShotTrainScoreData m_ScoreData;

        /// <summary>
        /// 当前得分基数
        /// </summary>
        private int baseS;

        /// <summary>
        /// 累计的命中数量
        /// </summary>
        private double TotalHitNum
        {
            get { return m_TotalHitNum; }
            // Every assignment, including ++, recomputes and publishes Precision, so the metric
            // stays current after each shot.
            set
            {
                m_TotalHitNum = value;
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
        /// Backing fields for the two properties above; ResetTrain writes these directly, so a
        /// reset does not publish a new Precision value.
        /// </summary>
        private double m_TotalHitNum;
        private double m_MissHitNum;

        /// <summary>
        /// 目标击杀次数
        /// </summary>
        private double totalKillNum;

        /// <summary>
        /// Counts every sphere spawned, the first one included, and is reported as the Target
        /// metric.
        /// </summary>
        private double totalTargetNum;

        public HorizontalMotionShotTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            this.SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnOnClickTargetEvent);
            this.m_DifficultyData = info.GetDifficultyData<HorizontalMotionShotTrainDifficultyData>(m_DifficultyType);
            this.m_ScoreData = info.GetScoreData<HorizontalMotionShotTrainScoreData>(m_DifficultyType);
        }

        #region 目标控制

        /// <summary>
        /// 生成目标
        /// </summary>
        private void GenerateShotTargets()
        {
            // The prefab is loaded and instantiated fresh for each sphere; the previous one has
            // already been destroyed by the click handler.
            var targetGo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            curTarget = targetGo.GetComponent<SphereShotTarget>();
            curTarget.IsRunning = true;
            var tempPoints = new List<Vector3>();
            // 初始化移动点
            var y = UnityEngine.Random.Range(ExtraTool.Sphere_Diameter1_ScreenOffsetY,
                1 - ExtraTool.Sphere_Diameter1_ScreenOffsetY);
            // All 20 points share the y chosen above, so the path stays on one horizontal screen
            // line and only x varies.
            for (var i = 0; i < 20; i++)
            {
                var x = UnityEngine.Random.Range(ExtraTool.Sphere_Diameter1_ScreenOffsetX,
                    1 - ExtraTool.Sphere_Diameter1_ScreenOffsetX);
                // Each screen fraction is turned into a world position at depth 10, using these
                // world x and z ranges.
                Vector2 relativeWorldXRange = new Vector2(-8f, 8f);
                Vector2 relativeWorldZRange = new Vector2(-1.5f, 3.5f);
                tempPoints.Add(ExtraTool.GetWorldPositionWithResolutionPercent(x, y,
                    10f, relativeWorldXRange, relativeWorldZRange));
            }

            // Colour changes on click and hover are turned off, and the default colour comes from
            // the screen effect manager.
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = MonoSingleton<ScreenEffectManager>.GetInstance().GetTargetColor();
            curTarget.onHoveringColor = UnityEngine.Color.green;
            // The sphere starts at the first path point and moves through the list with
            // MotionType.Foreach at the difficulty's motionSpeed.
            curTarget.Init(3, ReduceHealthTriggerType.OnClick, true, ReduceHealthType.Per, MotionType.Foreach,
                tempPoints[0], tempPoints, m_DifficultyData.motionSpeed);
            this.totalTargetNum++;
            // Each new sphere restarts scoring at the first-hit base score and opens a fresh
            // best-hit window.
            this.baseS = m_ScoreData.firstBaseScore;
            StartBestHitTimer();
        }

        private void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                target.IsRunning = false;
                UnityEngine.Object.Destroy(target.gameObject);
            }
        }

        /// <summary>
        /// Unlike DestroyShootTarget, this also clears curTarget, which ResetTrain relies on.
        /// </summary>
        private void ResetTarget()
        {
            if (curTarget != null)
            {
                UnityEngine.Object.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }

        #endregion

        protected override void ResetTrain()
        {
            this.ResetTarget();
            this.baseS = 0;
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            totalKillNum = 0;
            totalTargetNum = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            GenerateShotTargets();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            // Freezes the current sphere by clearing IsRunning; ContinueTrain sets it again.
            curTarget.IsRunning = false;
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();
            curTarget.IsRunning = true;
        }

        public override void CalculateTrainResult()
        {
            // Example: a 60-second round with 30 kills and 40 shots gives Kill_Sec 0.5, TimeToKill
            // 2 and ShotsPerKill 1.33, each rounded to two decimals.
            SetResultMetricsDataValue(MetricsType.Kill_Sec, Math.Round(this.totalKillNum / TrainInfo.duration, 2));
            SetResultMetricsDataValue(MetricsType.Target, this.totalTargetNum);
            SetResultMetricsDataValue(MetricsType.TimeToKill, Math.Round(TrainInfo.duration / this.totalKillNum, 2));
            SetResultMetricsDataValue(MetricsType.ShotsPerKill, Math.Round((this.TotalHitNum + this.MissHitNum) / this.totalKillNum, 2));
        }

        /// <summary>
        /// 更新精准度
        /// </summary>
        private void UpdatePrecision()
        {
            // Precision is hits over all shots, rounded to two decimals; 9 hits and 3 misses give
            // 0.75, and with no shots it stays 0.
            var total = TotalHitNum + MissHitNum;
            double precision = 0;
            if (total != 0)
            {
                precision = Math.Round(TotalHitNum / total, 2);
            }

            SetResultMetricsDataValue(MetricsType.Precision, precision);
        }

        private void OnOnClickTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                var t = target as SphereShotTarget;
                var health = t.CurHealth;
                // CurHealth is read as the target reports it when the event arrives. The values 2,
                // 1 and 0 select the first, second and third base score, and any other value keeps
                // the previous baseS.
                switch (health)
                {
                    case 0:
                        // 彻底销毁得分
                        this.baseS = m_ScoreData.thirdBaseScore;
                        break;
                    case 1:
                        // 第二次命中得分
                        this.baseS = m_ScoreData.secondBaseScore;
                        break;
                    case 2:
                        this.baseS = m_ScoreData.firstBaseScore;
                        break;
                }

                // Example: baseS 10, comboNums 2 and comboMul 0.5 give a combo bonus of ceil(10) =
                // 10. Inside the best-hit window with bestHitMul 0.3, ceil(3) = 3 is added as
                // well, for 23 points in total.
                var comboScore = Mathf.CeilToInt(this.baseS * this.comboNums * m_ScoreData.comboMul);
                var bestHitScore = m_IsBestHit ? Mathf.CeilToInt(baseS * m_ScoreData.bestHitMul) : 0;
                IncreaseScore(this.baseS + comboScore+bestHitScore);
                this.comboNums++;
                // On a kill the sphere is replaced at once; GenerateShotTargets resets baseS and
                // restarts the best-hit timer before the kill is counted.
                if (t.CurHealth <= 0)
                {
                    this.DestroyShootTarget(t);
                    this.GenerateShotTargets();
                    this.totalKillNum++;
                }

                // The hit is counted after any respawn, and the best-hit window restarts for the
                // next click.
                this.TotalHitNum++;
                // 刷新计时器
                this.StartBestHitTimer();
            }
            else
            {
                // MISS
                this.MissHitNum++;
                // A null target means the click missed. The combo resets, and ceil(baseS ×
                // missPunitiveMul) plus an integer jitter of -2 to 1 is subtracted, because
                // Unity's integer Random.Range excludes its upper bound.
                this.comboNums = 0;
                var score = Mathf.CeilToInt(this.baseS * m_ScoreData.missPunitiveMul)+UnityEngine.Random.Range(-2,2);
                IncreaseScore(score*-1);
            }
        }
    }
}
