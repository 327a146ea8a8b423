/*
 * Runs a grid-shot drill in which three sphere targets stay on screen and disappear when clicked.
 * Each hit scores a base value plus combo and best-hit bonuses, then schedules a replacement
 * sphere half a second later through the shared TimerSystem. Those pending timer tasks are kept in
 * a list so that pause, continue and reset can reach them. Spawn positions are drawn inside a
 * screen-relative box that depends on difficulty, and they avoid spheres already on screen. The
 * hit and miss counters update Precision through their setters.
 */
using ShotSimulator.Screen;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 格子射击
    /// </summary>
    public class GridShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// The setter recomputes Precision on every assignment; ResetTrain bypasses it by writing
        /// the backing field.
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
        /// 场上最大目标数量
        /// </summary>
        private int maxTargetNum = 3;
        /// <summary>
        /// Counts every sphere spawned, including the initial three and all respawns. It is
        /// reported as the Target metric.
        /// </summary>
        private double totalTargetNum;
        /// <summary>
        /// 难度数据
        /// </summary>
        private GridShotTrainDifficultyData m_DifficultyData;
        /// <summary>
        /// 分数数据
        /// </summary>
        private GridShotTrainScoreData m_ScoreData;
        /// <summary>
        /// 目标生成定时器
        /// </summary>
        private List<TimeTask> generateTargetTimeTasks = new List<TimeTask>();
        /// <summary>
        /// Spheres currently on screen. RandomPosition reads their positions so that a new sphere
        /// does not overlap them.
        /// </summary>
        List<SphereShotTarget> curTargets = new List<SphereShotTarget>();

        public GridShotTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);

            m_DifficultyData = info.GetDifficultyData<GridShotTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<GridShotTrainScoreData>(m_DifficultyType);
        }
        /// <summary>
        /// Pending respawn tasks are removed from the TimerSystem so that no sphere appears after a
        /// reset. Clearing the list afterwards drops the stale task references.
        /// </summary>
        protected override void ResetTrain()
        {
            ResetTarget();
            for (int i = 0; i < generateTargetTimeTasks.Count; ++i)
            {
                MonoSingleton<TimerSystem>.GetInstance().RemoveTimeTask(generateTargetTimeTasks[i]);
            }
            generateTargetTimeTasks.Clear();
            m_TotalHitNum = 0;
            totalTargetNum = 0;
            m_MissHitNum = 0;
        }
        public override void StartTrain()
        {
            base.StartTrain();
            // Clears leftover spheres and timers before the initial three are spawned, so a
            // restart never stacks extra targets.
            ResetTrain();
            InitShotTargets();
            StartBestHitTimer();
        }
        public override void PauseTrain()
        {
            base.PauseTrain();
            // The list still holds tasks that have already fired, because entries are removed only
            // on reset. Setting pause on those tasks is harmless to the flow shown here.
            foreach(var task in generateTargetTimeTasks)
            {
                task.pause = true;
            }
        }
        public override void ContinueTrain()
        {
            base.ContinueTrain();
            foreach (var task in generateTargetTimeTasks)
            {
                task.pause = false;
            }
        }
        public override void CalculateTrainResult()
        {
            // Hits double as kills. For example, 30 hits in 60 s give a TimeToKill of 2.0 and a
            // Kill_Sec of 0.5.
            SetResultMetricsDataValue(MetricsType.TimeToKill, Math.Round(TrainInfo.duration / TotalHitNum, 2));
            SetResultMetricsDataValue(MetricsType.Kill_Sec, Math.Round(TotalHitNum / TrainInfo.duration, 2));
            SetResultMetricsDataValue(MetricsType.Target, totalTargetNum);
            SetResultMetricsDataValue(MetricsType.KillTotal, TotalHitNum);
        }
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
        private void OnShottedTargetEvent(BaseShotTarget target)
        {
            // 检测射击的目标是否为该类型的目标
            if (target != null)
            {
                // 伤害 = (技能点基础加分) + (技能点基础加分 * 连击数 * 连击倍率) + (技能点基础加分 * 是否为最佳命中 * 最佳命中倍率)
                int comboScore = Mathf.CeilToInt(m_ScoreData.baseScore * comboNums * m_ScoreData.comboMul);
                int bestScore = m_IsBestHit ? Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.bestHitMul) : 0;
                // Example: baseScore 10, comboNums 3 and comboMul 0.2 give ceil(6) = 6. Without a
                // best hit, the shot adds 16.
                IncreaseScore(m_ScoreData.baseScore + comboScore + bestScore);
                comboNums++;
                TotalHitNum++;
                DestroyShootTarget(target as SphereShotTarget);
                // The replacement appears after 0.5 s, not at once. The field briefly drops to two
                // spheres and returns to maxTargetNum.
                generateTargetTimeTasks.Add(MonoSingleton<TimerSystem>.GetInstance().AddTimeTask(GenerateShotTarget, 0.5f));
                StartBestHitTimer();
            }
            else
            {
                // 无伤的虚假命中不增加连击分数，重置连击数
                MissHitNum++;
                comboNums = 0;
                // Example: baseScore 10 × missPunitiveMul 0.25 = 2.5, which rounds up to 3, so 3
                // points are subtracted.
                var punitiveScore = Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.missPunitiveMul);
                IncreaseScore(punitiveScore * -1);
            }
        }
        private void InitShotTargets()
        {
            // 生成最大数的靶子
            for (int i = 0; i < maxTargetNum; ++i)
            {
                // Spawns maxTargetNum spheres back to back. Each call sees the spheres added
                // before it when choosing a non-overlapping spot.
                GenerateShotTarget();
            }
        }
        /// <summary>
        /// 生成目标
        /// </summary>
        private void GenerateShotTarget()
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            SphereShotTarget target = go.GetComponent<SphereShotTarget>();
            // The sphere keeps its default color on hover and on click, and it is created with an
            // OnClick health trigger so that clicks reach the shot handler.
            target.IsRunning = true;
            target.onClickCanChangeColor = false;
            target.onHoveringCanChangeColor = false;
            target.defaultColor = MonoSingleton<ScreenEffectManager>.GetInstance().GetTargetColor();
            target.Init(1, ReduceHealthTriggerType.OnClick, false, ReduceHealthType.Per, MotionType.None, RandomPosition(), null, 5f);
            
            curTargets.Add(target);
            totalTargetNum++;
        }
        /// <summary>
        /// 随机生成位置
        /// </summary>
        private Vector3 RandomPosition()
        {
            // Positions of the spheres already present, used for the overlap test below.
            List<Vector3> positons = curTargets.GetGameObjectWorldPosition();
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
            Vector3 leftBottomPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset, m_DifficultyData.targetDistance, xRandRange, yRandRange);
            Vector3 rightTopPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset, m_DifficultyData.targetDistance, xRandRange, yRandRange);
            Vector3 randomPos;
            // If no free spot is found between the two corners, the sphere is placed at (0, 0,
            // 25).
            if (ExtraTool.TryGetNonOverlapRamdonPos(positons, leftBottomPos, rightTopPos, 2, out randomPos))
            {
                return randomPos;
            }
            else
            {
                return new Vector3(0,0,25);
            }
        }
        /// <summary>
        /// 销毁目标
        /// </summary>
        /// <param name="target"></param>
        private void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                // The sphere is removed from the list first, so later RandomPosition calls stop
                // treating its spot as taken.
                curTargets.Remove(target);
                target.IsRunning = false;
                GameObject.Destroy(target.gameObject);
            }
        }
        /// <summary>
        /// 重置目标
        /// </summary>
        private void ResetTarget()
        {
            // Stops each sphere and destroys it, then clears the list.
            for (int i = 0; i < curTargets.Count; ++i)
            {
                curTargets[i].IsRunning = false;
                GameObject.Destroy(curTargets[i].gameObject);
            }
            curTargets.Clear();
        }
    }
}
