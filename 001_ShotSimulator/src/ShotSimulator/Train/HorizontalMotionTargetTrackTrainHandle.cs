/*
 * Runs a tracking drill with one sphere target that moves between a left and a right point, spaced
 * by the difficulty's horizontal motion distance. The base class reports hover and not-hover
 * events. Hovering scores in two stages per target, replaces the target once its health is used up
 * and raises the combo. Time off target builds a penalty timer that clears the combo and deducts
 * points after each full second. Hover and miss times are summed frame by frame, and each change
 * pushes a new Precision value. PauseTrain and ContinueTrain use the target that StartTrain
 * creates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using ShotSimulator.Target;
using ShotSimulator.Screen;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;

namespace ShotSimulator.Train
{
    /// <summary>
    /// Shared state: curTarget is the only live target. firstScore records whether the current
    /// target has already paid its first-stage score, and GenerateShotTargets clears it for each
    /// new target. punitiveTime counts off-target seconds since the last hover or the last penalty.
    /// </summary>
    public class HorizontalMotionTargetTrackTrainHandle : BaseTrainHandle
    {
        #region Data

        //当前目标
        private SphereShotTarget curTarget;
        //难度数据
        private HorizontalMotionTargetTrackTrainDifficultyData m_DifficultyData;
        //分数数据
        private HorizontalMotionTargetTrackTrainScoreData m_ScoreData;
        //是否第一次获得积分
        private bool firstScore = false;
        //惩罚时间记录
        private double punitiveTime;
        //命中目标总时间
        private double m_TotalHoverTime = 0;
        /// <summary>
        /// Each write through this setter refreshes the Precision metric, so the per-frame
        /// additions keep it current.
        /// </summary>
        private double TotalHoverTime
        {
            get
            {
                return m_TotalHoverTime;
            }
            set
            {
                m_TotalHoverTime = value;
                UpdatePrecision();
            }
        }
        //未击中目标总时间
        private double m_TotalMissTime = 0;

        /// <summary>
        /// Like TotalHoverTime, each write refreshes Precision.
        /// </summary>
        private double TotalMissTime
        {
            get
            {
                return m_TotalMissTime;
            }
            set
            {
                m_TotalMissTime = value;
                UpdatePrecision();
            }
        }
        #endregion

        public HorizontalMotionTargetTrackTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) :
            base(callBack, info, difficultyType)
        {
            // These two callbacks are the only inputs, and they drive all scoring, penalties and
            // timing.
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnHovering, OnHoveringTargetEvent);
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnNotEntering, OnNotHoveringEvent);

            //获取对应难度数据
            m_DifficultyData = info.GetDifficultyData<HorizontalMotionTargetTrackTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<HorizontalMotionTargetTrackTrainScoreData>(m_DifficultyType);
        }

        #region Process

        //生成目标
        private void GenerateShotTargets()
        {
            // A new prefab instance is made for each target; the hover handler destroys the used
            // one before calling this.
            GameObject targetGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            curTarget = targetGo.GetComponent<SphereShotTarget>();
            curTarget.IsRunning = true;

            //取出所有横移点
            List<Vector3> moveMarks = new List<Vector3>();
            //求出目标中心与相机距离
            float centerTargetDistance = Random.Range(5f, 20f);
            //位置范围
            Vector2 rangeX = new Vector2(-8, 8);
            // The depth is drawn fresh for each target, between 5 and 20, and is shared by both
            // marks and the start point. The marks sit evenly about the screen centre: with
            // horizontalMotionDistance 0.4, their screen x values are 0.3 and 0.7.
            Vector2 rangeY = new Vector2(-1.5f, 5);
            //左移点
            moveMarks.Add(ExtraTool.GetScreenOffsetPosition(new Vector2(0.5f - m_DifficultyData.horizontalMotionDistance / 2, 0.5f), centerTargetDistance, rangeX, rangeY));
            //右移点
            moveMarks.Add(ExtraTool.GetScreenOffsetPosition(new Vector2(0.5f + m_DifficultyData.horizontalMotionDistance / 2, 0.5f), centerTargetDistance, rangeX, rangeY));
            //随机左右移点起始点
            if (ExtraTool.IsProbabolityInclusive(0.5f))
            {
                // A coin flip swaps the two marks, so either side can come first in the list with
                // equal odds.
                var tmpPos = moveMarks[0];
                moveMarks[0] = moveMarks[1];
                moveMarks[1] = tmpPos;
            }
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = true;
            curTarget.defaultColor = ScreenEffectManager.GetInstance().GetTargetColor();
            curTarget.onHoveringColor = Color.green;
            // The start point is the screen centre, passed with default ranges instead of rangeX
            // and rangeY. The first argument is 2, while the hover handler pays out at CurHealth 1
            // and at 0.
            curTarget.Init(2, ReduceHealthTriggerType.OnHovering, true,
                ReduceHealthType.Time, MotionType.Foreach, ExtraTool.GetScreenOffsetPosition(new Vector2(0.5f, 0.5f), centerTargetDistance, default(Vector2), default(Vector2)), moveMarks, 2);

            firstScore = false;
        }

        //删除目标
        private void DestroyShootTarget(SphereShotTarget target)
        {
            // Stops the target, then destroys it; only the hover handler calls this, once health
            // is used up.
            if (target != null)
            {
                target.IsRunning = false;
                GameObject.Destroy(target.gameObject);
            }
        }

        //重置目标
        private void ResetTarget()
        {
            // Used by ResetTrain. It nulls curTarget so that the next GenerateShotTargets starts
            // from nothing.
            if (curTarget != null)
            {
                GameObject.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }

        #endregion

        #region Event

        private void OnHoveringTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                SphereShotTarget sphereTarget = target as SphereShotTarget;
                // Only a SphereShotTarget is scored, but any non-null target still adds hover time
                // below.
                if (sphereTarget != null)
                {
                    //给与珠子完全停在目标心上得分
                    if (sphereTarget.CurHealth <= 0)
                    {
                        //计算完全停在中心积分
                        int baseScore = Mathf.CeilToInt(m_ScoreData.secondBaseScore * comboNums * m_ScoreData.comboMul);
                        // The completion bonus grows with the combo. With secondBaseScore 10,
                        // comboNums 3 and comboMul 0.5, the bonus is ceil(15) = 15, so 25 is
                        // added. The combo rises only after scoring, so the first completed target
                        // gets the plain base score.
                        IncreaseScore(m_ScoreData.secondBaseScore + baseScore);
                        // The used-up target is destroyed before its replacement is made, and the
                        // replacement clears firstScore.
                        DestroyShootTarget(sphereTarget);
                        GenerateShotTargets();
                        //添加次数
                        comboNums++;
                    }
                    //给与珠子停在目标心上得分
                    else if (sphereTarget.CurHealth <= 1 && !firstScore)
                    {
                        // The first stage pays when CurHealth drops to 1 or below. The flag stops
                        // it from paying again on later frames before the target is finished.
                        firstScore = true;
                        //计算停在中心积分
                        int baseScore = Mathf.CeilToInt(m_ScoreData.firstBaseScore * comboNums * m_ScoreData.comboMul);
                        // Uses the same combo formula with firstBaseScore, e.g. 10, 3 and 0.5 add
                        // 10 + 15 = 25.
                        IncreaseScore(m_ScoreData.firstBaseScore + baseScore);
                    }
                }
                // Every hover frame adds its frame time and clears the penalty timer, so a penalty
                // needs one unbroken second off target.
                TotalHoverTime += UnityEngine.Time.deltaTime;
                punitiveTime = 0;
            }
        }

        private void OnNotHoveringEvent(BaseShotTarget target)
        {
            //N秒后惩罚连击数归0 且逐渐扣分
            punitiveTime += UnityEngine.Time.deltaTime;
            // Fires after each full second off target. With firstBaseScore 10 and missPunitiveMul
            // 0.5, it deducts 5, resets the combo to 0 and restarts the timer.
            if (punitiveTime >= 1)
            {
                //清理连击数
                comboNums = 0;
                punitiveTime = 0;

                int score = Mathf.CeilToInt(m_ScoreData.firstBaseScore * m_ScoreData.missPunitiveMul);
                //惩罚积分
                IncreaseScore(score * -1);
            }
            TotalMissTime += UnityEngine.Time.deltaTime;
        }

        #endregion

        #region Control

        //重置
        protected override void ResetTrain()
        {
            // Writes the backing fields directly, so no Precision update is sent while the totals
            // are zeroed.
            ResetTarget();
            punitiveTime = 0;
            firstScore = false;
            m_TotalHoverTime = 0;
            m_TotalMissTime = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            GenerateShotTargets();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            // Uses the curTarget that StartTrain created, so this expects the drill to have
            // started.
            curTarget.IsRunning = false;
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();
            curTarget.IsRunning = true;
        }

        #endregion

        #region Calculate

        /// <summary>
        /// Precision is hover time over all tracked time, rounded to two places; 30 s on target and
        /// 10 s off give 0.75. AverageTimeOnTarget receives the total hover seconds, rounded the
        /// same way.
        /// </summary>
        public override void CalculateTrainResult()
        {
            //计算精确度
            SetResultMetricsDataValue(MetricsType.Precision, System.Math.Round(TotalHoverTime / (TotalHoverTime + TotalMissTime), 2));
            //计算对准目标的平均时间
            SetResultMetricsDataValue(MetricsType.AverageTimeOnTarget, System.Math.Round(TotalHoverTime, 2));
        }

        /// <summary>
        /// Same Precision formula as CalculateTrainResult, run on every write to either time total.
        /// </summary>
        private void UpdatePrecision()
        {
            //计算精确度
            SetResultMetricsDataValue(MetricsType.Precision, System.Math.Round(TotalHoverTime / (TotalHoverTime + TotalMissTime), 2));
        }

        #endregion
    }
}
