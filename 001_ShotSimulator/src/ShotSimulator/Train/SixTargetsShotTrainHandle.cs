/*
 * Runs a drill that keeps six sphere targets on screen at once. Every hit counts as a kill:
 * OnShottedTargetEvent scores it and destroys the target, then GenerateShootTargets tops the set
 * back up to six and restarts the best-hit window. A shot at nothing is a miss with a penalty.
 * RandomPosition asks ExtraTool for a spot clear of current targets and falls back to the screen
 * centre at the difficulty distance. Hit and miss writes republish precision, and
 * CalculateTrainResult turns the hit count into the kill metrics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProjectBase.Event;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Screen;
using Random = UnityEngine.Random;
using ShotSimulator.Train.Info;

namespace ShotSimulator.Train
{
    /// <summary>
    ///  6 targets
    /// </summary>
    public class SixTargetsShotTrainHandle : BaseTrainHandle
    {
        private SixTargetsShotDifficultyData m_DifficultyData;
        private SixTargetsShotScoreData m_ScoreData;

        /// <summary>
        /// GenerateShootTargets fills the list up to this count.
        /// </summary>
        private int maxTargetNum = 6;                                       //同时出现的最大目标个数
        /// <summary>
        /// Holds the live targets; DestroyShootTarget and ResetTarget keep it in step with the
        /// destroyed objects.
        /// </summary>
        private List<SphereShotTarget> curTargets = new List<SphereShotTarget>();      //当前靶向目标集合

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

        private double m_TotalHitNum;

        private double m_MissHitNum;

        private double totalTargetNum;                                          //训练过程中出现的目标总数

        public SixTargetsShotTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : 
            base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);
            m_DifficultyData = info.GetDifficultyData<SixTargetsShotDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<SixTargetsShotScoreData>(m_DifficultyType);
        }

        protected override void ResetTrain()
        {
            // The backing fields are zeroed directly, so no Precision update is sent during a
            // reset.
            ResetTarget();
            //计分规则
            m_TotalHitNum = 0;
            //未击中物体
            m_MissHitNum = 0;
            totalTargetNum = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            // Fills all six slots once base.StartTrain has set IsRunning.
            GenerateShootTargets();
        }

        public override void CalculateTrainResult()
        {
            double killTime = 999;
            // Hits double as kills here; with no hits TimeToKill stays 999.
            if (TotalHitNum != 0)
            {
                killTime = Math.Round(TrainInfo.duration / TotalHitNum, 2);
            }
            SetResultMetricsDataValue(MetricsType.Kill_Sec, Math.Round(TotalHitNum / TrainInfo.duration, 2));
            SetResultMetricsDataValue(MetricsType.KillTotal, TotalHitNum);
            SetResultMetricsDataValue(MetricsType.Target, totalTargetNum);            //目标    => 训练过程中出现的目标数
            SetResultMetricsDataValue(MetricsType.TimeToKill, killTime);        //击杀时间
        }

        //射击靶子回调
        private void OnShottedTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                //计算连击点数，额外加分
                int comboScore = Mathf.CeilToInt(m_ScoreData.baseScore * comboNums * m_ScoreData.comboMul);
                int bestHitScore = m_IsBestHit ? Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.bestHitMul) : 0;
                // The score is base plus combo plus best-hit bonus, and the combo part uses the
                // streak count from before this hit.
                IncreaseScore(m_ScoreData.baseScore + comboScore + bestHitScore);

                comboNums++;

                TotalHitNum++;              //命中的目标 = 击杀的目标

                // The cast yields null for a non-sphere target, which DestroyShootTarget ignores;
                // the list then stays full and GenerateShootTargets adds nothing.
                DestroyShootTarget(target as SphereShotTarget);
                
                GenerateShootTargets();         //补充目标
            }
            else
            {
                MissHitNum++;
                comboNums = 0;
                
                int punitScore = Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.missPunitiveMul);
                IncreaseScore(punitScore * -1);
            }
        }


        //生成靶向目标集合
        private void GenerateShootTargets()
        {
            // After one hit the list holds 5, so one target is created; when the list is full,
            // none are.
            int needGenerateNum = maxTargetNum - curTargets.Count;
            for (int i = 0; i < needGenerateNum; i++)
            {
                GameObject targetGo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
                var target = targetGo.GetComponent<SphereShotTarget>();
                target.IsRunning = true;
                target.onClickCanChangeColor = false;
                target.onHoveringCanChangeColor = false;
                target.defaultColor = ScreenEffectManager.GetInstance().GetTargetColor();

                // RandomPosition reads curTargets, and each new target is added before the next
                // call, so targets made in one pass also avoid each other.
                target.Init(1, ReduceHealthTriggerType.OnClick, false, ReduceHealthType.Per, MotionType.None, RandomPosition(), null, 5f);

                curTargets.Add(target);
                totalTargetNum++;
            }

            // Runs even when no target was created, which restarts the 0.8 s bonus window.
            StartBestHitTimer();
        }

        //销毁目标的射击点
        private void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                curTargets.Remove(target);
                target.IsRunning = false;
                UnityEngine.Object.Destroy(target.gameObject);
            }
        }

        //生成随机位置
        private Vector3 RandomPosition()
        {
            var existPosList = curTargets.GetGameObjectWorldPosition();
            Vector2 horizontalRange = Vector2.zero;
            Vector2 verticalRange = Vector2.zero;
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    horizontalRange = new Vector2(-12, 12);
                    verticalRange = new Vector2(-1.5f, 4);
                    break;
                case DifficultyType.Advance:
                    horizontalRange = new Vector2(-12, 12);
                    verticalRange = new Vector2(-1.5f, 6);
                    break;
                case DifficultyType.Professional:
                    horizontalRange = new Vector2(-12, 12);
                    verticalRange = new Vector2(-1.5f, 7);
                    break;
                default:
                    break;
            }
            var screenLeftBottomPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset,
                m_DifficultyData.distance, horizontalRange, verticalRange);
            var screenRightTopPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset,
                m_DifficultyData.distance, horizontalRange, verticalRange);

            // A spacing of 1 is passed; if no free spot is found, the target goes straight ahead
            // at the difficulty distance.
            var isSuccess = ExtraTool.TryGetNonOverlapRamdonPos(existPosList, screenLeftBottomPos, screenRightTopPos,
                1f, out var resultPos, true);

            if (isSuccess) return resultPos;

            return new Vector3(0, 0, m_DifficultyData.distance);
        }

        //重置目标点位 ，重置当前回合
        private void ResetTarget()
        {
            for (int i = 0; i < curTargets.Count; i++)
            {
                curTargets[i].IsRunning = false;
                UnityEngine.Object.Destroy(curTargets[i].gameObject);
            }
            curTargets.Clear();
        }

        //用于刷新精准（命中率）
        private void UpdatePrecision()
        {
            // Returns 0 before any shot instead of dividing by zero; for example, 9 hits and 3
            // misses give 0.75.
            var sum = TotalHitNum + MissHitNum;

            var result = 0d;
            if (sum != 0) result = Math.Round(TotalHitNum / sum, 2);

            SetResultMetricsDataValue(MetricsType.Precision, result);
        }
    }
}
