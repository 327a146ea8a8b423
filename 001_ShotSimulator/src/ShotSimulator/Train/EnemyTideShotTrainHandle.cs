/*
 * Runs a humanoid-target shooting drill: each wave spawns a set number of moving humanoid targets
 * at preset points, and a wave is replaced only once every target in it has been killed. Each
 * click on a body part scores a base value for that part plus combo and best-hit bonuses. A click
 * on nothing is a miss, which costs points and resets the combo. The hit and miss counters drive a
 * live Precision metric through their setters, and kill and headshot counts feed the final
 * metrics.
 */
using System.Collections.Generic;
using ShotSimulator.Target;
using ShotSimulator.Train.Info;
using System;
using UnityEngine;
using ShotSimulator.Tool;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 人形目标射击训练
    /// </summary>
    public class EnemyTideShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// Assigning this property, including the ++ in the shot handler, recomputes Precision at
        /// once. ResetTrain writes m_TotalHitNum directly, so a reset does not push a new Precision
        /// value.
        /// </summary>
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
        /// Kills, and the kills whose final shot hit the head; both are reported in
        /// CalculateTrainResult.
        /// </summary>
        private double totalKillNum;
        private double Headshots;
        /// <summary>
        /// 难度数据
        /// </summary>
        private EnemyTideShotTrainDifficultyData m_DifficultyData;
        /// <summary>
        /// 分数数据
        /// </summary>
        private EnemyTideShotTrainScoreData m_ScoreData;

        /// <summary>
        /// Six points arranged as three depth pairs at x = -4 and x = 4. RandomPosition draws spawn
        /// points from this list, and the same list is handed to every target as its hide points.
        /// </summary>
        List<Vector3> originPos = new List<Vector3>
        {
            new Vector3(-4, -2, 15),
            new Vector3(4, -2, 16),

            new Vector3(-4, -2, 11),
            new Vector3(4, -2, 11),

            new Vector3(-4, -2, 6),
            new Vector3(4, -2, 6),
        };

        /// <summary>
        /// Targets in the current wave. The shot handler removes a target when it dies, and an
        /// empty list triggers the next wave.
        /// </summary>
        List<AIHumanoidShotTarget> curTargets = new List<AIHumanoidShotTarget>();
        public EnemyTideShotTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);

            m_DifficultyData = info.GetDifficultyData<EnemyTideShotTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<EnemyTideShotTrainScoreData>(m_DifficultyType);
        }
        /// <summary>
        /// Destroys any live targets and zeroes the counters, leaving the drill ready for a fresh
        /// StartTrain.
        /// </summary>
        protected override void ResetTrain()
        {
            ResetTarget();
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            totalKillNum = 0;
            Headshots = 0;
        }
        public override void StartTrain()
        {
            base.StartTrain();
            GenerateShotTarget();

            StartBestHitTimer();
        }
        public override void PauseTrain()
        {
            base.PauseTrain();
            for(int i = 0; i < curTargets.Count; ++i)
            {
                curTargets[i].SetPause(true);
            }
        }
        public override void ContinueTrain()
        {
            base.ContinueTrain();
            for (int i = 0; i < curTargets.Count; ++i)
            {
                curTargets[i].SetPause(false);
            }
        }
        /// <summary>
        /// Time to kill is the drill duration divided by kills; for example, 60 s and 20 kills give
        /// 3.0.
        /// </summary>
        public override void CalculateTrainResult()
        {
            SetResultMetricsDataValue(MetricsType.Headshots, Headshots);
            SetResultMetricsDataValue(MetricsType.TimeToKill, Math.Round(TrainInfo.duration / totalKillNum, 2));
            SetResultMetricsDataValue(MetricsType.KillTotal, totalKillNum);
        }
        private void OnShottedTargetEvent(BaseShotTarget target)
        {
            // 检测射击的目标是否为该类型的目标
            if (target != null)
            {
                // 伤害 = (技能点基础加分) + (技能点基础加分 * 连击数 * 连击倍率) + (技能点基础加分 * 是否为最佳命中 * 最佳命中倍率)
                HumanoidPartShotTarget humanoidPartShotTarget = target as HumanoidPartShotTarget;
                // The clicked part reports its owning humanoid through DependTarget. That
                // humanoid's Health, read after the hit, decides whether this shot was a kill.
                AIHumanoidShotTarget humanoid = humanoidPartShotTarget.DependTarget as AIHumanoidShotTarget;
                int baseScore = 0;
                switch (humanoidPartShotTarget.PartType)
                {
                    case HumanoidPartType.Head:
                        baseScore = m_ScoreData.headHitBaseScore;
                        break;
                    case HumanoidPartType.Body:
                        baseScore = m_ScoreData.bodyHitBaseScore;
                        break;
                }
                // Example: a base of 10 with comboNums 2 and comboMul 0.5 gives ceil(10) = 10.
                // With bestHitMul 1.5 on a best hit, the bonus is 15, so the shot adds 35.
                int comboScore = Mathf.CeilToInt(baseScore * comboNums * m_ScoreData.comboMul);
                int bestScore = m_IsBestHit ? Mathf.CeilToInt(baseScore * m_ScoreData.bestHitMul) : 0;
                IncreaseScore(baseScore + comboScore + bestScore);
                // Kill branch. A headshot is counted only when the killing shot lands on the head,
                // and the dead humanoid leaves curTargets before the wave check.
                if (humanoid.Health <= 0)
                {
                    switch (humanoidPartShotTarget.PartType)
                    {
                        case HumanoidPartType.Head:
                            Headshots++;
                            break;
                    }
                    totalKillNum++;
                    DestroyShootingTarget(humanoid);
                    // The next wave spawns only after the last target of the current wave is
                    // destroyed.
                    if (curTargets.Count == 0)
                    {
                        GenerateShotTarget();
                    }
                    // The combo grows only on kills; a hit that does not kill leaves it as it is.
                    comboNums++;
                }
                TotalHitNum++;
                StartBestHitTimer();
            }
            else
            {
                // 虚假命中不增加连击分数，重置连击数
                MissHitNum++;
                comboNums = 0;
                // The miss penalty is based on the body score. For example, 10 × 0.3 rounds up to
                // 3, so 3 points are subtracted.
                var punitiveScore = Mathf.CeilToInt(m_ScoreData.bodyHitBaseScore * m_ScoreData.missPunitiveMul);
                IncreaseScore(punitiveScore * -1);
            }
        }
        /// <summary>
        /// Precision is hits over hits plus misses, rounded to two places; for example, 8 hits and
        /// 2 misses give 0.8. With no shots yet it reports 0.
        /// </summary>
        private void UpdatePrecision()
        {
            var totalhitNum = TotalHitNum + MissHitNum;
            var precision = 0.0;
            if (totalhitNum != 0)
            {
                precision = Math.Round(TotalHitNum / totalhitNum, 2);
            }
            SetResultMetricsDataValue(MetricsType.Precision, precision);
        }
        private void GenerateShotTarget()
        {
            // Spawns m_DifficultyData.targetNums targets. Each one takes its start point, movement
            // box, hide chance, crouch proportion and speed from the difficulty data.
            for (int i = 0; i < m_DifficultyData.targetNums; ++i)
            {
                AIHumanoidShotTarget target = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/AIHumanoidShotTarget")).GetComponent<AIHumanoidShotTarget>();
                target.InitHumanoidShotTarget(3.0f, RandomPosition());
                Vector3 leftBottomPos = new Vector3(-2, -2, 4.5f);
                // The movement box runs from x = -2 to 2 and from z = 4.5 to 4.5 +
                // boundaryDistance, with both corners at y = -2.
                Vector3 rightBottomPos = new Vector3(2, -2, 4.5f + m_DifficultyData.boundaryDistance);
                target.InitBoundaryPosition(leftBottomPos, rightBottomPos);
                target.InitHide(originPos, m_DifficultyData.hideProbability);
                target.SetCrouchTimeProportion(m_DifficultyData.crouchTimeProportion);
                target.SetSpeed(m_DifficultyData.speed);
                curTargets.Add(target);
            }
        }
        private void DestroyShootingTarget(AIHumanoidShotTarget target)
        {
            if (target != null)
            {
                curTargets.Remove(target);
                GameObject.Destroy(target.gameObject);
            }
        }
        private Vector3 RandomPosition()
        {
            // The integer Random.Range excludes its upper bound, so the index stays within 0 to 5.
            // Two targets in a wave may draw the same point.
            return originPos[UnityEngine.Random.Range(0, originPos.Count)];
        }
        /// <summary>
        /// Destroys every target's GameObject and then clears the list, so no stale references
        /// remain.
        /// </summary>
        private void ResetTarget()
        {
            for (int i = 0; i < curTargets.Count; ++i)
            {
                GameObject.Destroy(curTargets[i].gameObject);
            }
            curTargets.Clear();
        }
    }
}
