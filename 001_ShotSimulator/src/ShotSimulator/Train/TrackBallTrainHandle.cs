/*
 * Runs a smooth-tracking drill with one sphere target whose move marks are 20 random waypoints;
 * their spread widens with difficulty. Scoring is based on time rather than target health. Each
 * full second of hover time adds points, with a bonus that grows with the combo. Each full second
 * off target clears the combo and deducts points. Hover and miss times are summed per frame, each
 * change refreshes Precision, and CalculateTrainResult writes the final metrics.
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
    /// Shared state: curTarget is the only live target. scoreTime gathers hover time toward the
    /// next payout, and the off-target handler never touches it. punitiveTime counts off-target
    /// seconds since the last hover or penalty.
    /// </summary>
    public class TrackBallTrainHandle : BaseTrainHandle
    {
        #region Data

        //当前目标
        private SphereShotTarget curTarget;
        //难度数据
        private TrackBallTrainDifficultyData m_DifficultyData;
        //分数数据
        private TrackBallTrainScoreData m_ScoreData;
        //得分计时器
        private double scoreTime;
        //惩罚时间记录
        private double punitiveTime;
        //命中目标总时间
        private double m_TotalHoverTime = 0;
        /// <summary>
        /// Each write refreshes Precision; ResetTrain zeroes the backing field, so the update is
        /// skipped.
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
        /// Each write refreshes Precision, like TotalHoverTime.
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

        public TrackBallTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) : 
            base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnHovering, OnHoveringTargetEvent);
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnNotEntering, OnNotEnteringEvent);

            //获取对应难度数据
            m_DifficultyData = info.GetDifficultyData<TrackBallTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<TrackBallTrainScoreData>(m_DifficultyType);
        }

        #region Process

        //生成目标
        private void GenerateShootingTargets()
        {
            // Creates the single target; StartTrain is its only caller.
            GameObject targetGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            curTarget = targetGo.GetComponent<SphereShotTarget>();

            //取出所有横移点
            List<Vector3> moveMarks = new List<Vector3>();
            // Twenty independent random marks, each drawn by RandomPosition at the difficulty's
            // target distance.
            for (int i = 0; i < 20; i++)
            {
                moveMarks.Add(RandomPosition());
            }
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = true;
            curTarget.defaultColor = ScreenEffectManager.GetInstance().GetTargetColor();
            curTarget.onHoveringColor = Color.red;
            // Starts at the fixed world point (0, 0, targetDistance). The health trigger is None
            // here, and scoring follows scoreTime rather than CurHealth.
            curTarget.Init(1, ReduceHealthTriggerType.None, false,
                ReduceHealthType.Per, MotionType.Foreach, new Vector3(0, 0, m_DifficultyData.targetDistance), moveMarks, m_DifficultyData.speed);
            curTarget.IsRunning = true;
        }

        //随机目标点
        private Vector3 RandomPosition()
        {
            Vector2 rangeX = Vector2.zero, rangeY = Vector2.zero;
            // Ranges widen with difficulty. Standard uses x -4..4 and y -1.5..1.5; Advance and
            // Professional use x -8..8, with y up to 3.5 and up to 5. Any other type leaves both
            // ranges at zero.
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    rangeX = new Vector2(-4, 4);
                    rangeY = new Vector2(-1.5f, 1.5f);
                    break;
                case DifficultyType.Advance:
                    rangeX = new Vector2(-8, 8);
                    rangeY = new Vector2(-1.5f, 3.5f);
                    break;
                case DifficultyType.Professional:
                    rangeX = new Vector2(-8, 8);
                    rangeY = new Vector2(-1.5f, 5);
                    break;
            }
            // Two corner points come from ExtraTool screen offsets at the target distance, and
            // each waypoint is drawn between them.
            var leftBottomPosition = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset, m_DifficultyData.targetDistance, rangeX, rangeY);
            var rightTopPosition = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset, m_DifficultyData.targetDistance, rangeX, rangeY);
            var position = ExtraTool.RandomPosition(leftBottomPosition, rightTopPosition);
            return position;
        }

        //重置目标
        private void ResetTarget()
        {
            // Stops and destroys the target, then nulls it so a later start builds a fresh one.
            if (curTarget != null)
            {
                curTarget.IsRunning = false;
                GameObject.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }

        #endregion

        #region Event

        //当命中目标时
        private void OnHoveringTargetEvent(BaseShotTarget target)
        {
            //每N秒给与小珠子积分
            scoreTime += UnityEngine.Time.deltaTime;
            // Pays once per full second of hover. With baseScore 10, comboNums 10 and comboMul
            // 0.5, the bonus is 10 x (10 / 5) x 0.5 = 10, so 20 points are added. The combo then
            // rises by one.
            if (scoreTime >= 1)
            {
                //计算停在中心积分
                int baseScore = Mathf.CeilToInt(m_ScoreData.baseScore * (comboNums / 5) * m_ScoreData.comboMul);
                IncreaseScore(m_ScoreData.baseScore + baseScore);
                //添加次数
                comboNums++;

                // scoreTime resets only on a payout and is not cleared off target, so hover time
                // before and after a break adds up.
                scoreTime = 0;
            }
            TotalHoverTime += UnityEngine.Time.deltaTime;
            punitiveTime = 0;
        }

        //当目标没有被命中时
        private void OnNotEnteringEvent(BaseShotTarget target)
        {
            //一秒后惩罚连击数归0 且逐渐扣分
            punitiveTime += UnityEngine.Time.deltaTime;
            // After one full second without a hover, the combo resets and ceil(baseScore x
            // missPunitiveMul) is deducted; 10 x 0.5 takes 5 points.
            if (punitiveTime >= 1)
            {
                //清理连击数
                comboNums = 0;
                punitiveTime = 0;

                int score = Mathf.CeilToInt(m_ScoreData.baseScore * m_ScoreData.missPunitiveMul);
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
            // Clears the payout and penalty timers as well as both time totals, so a restart
            // begins with no carried partial seconds.
            ResetTarget();
            scoreTime = 0;
            punitiveTime = 0;
            m_TotalHoverTime = 0;
            m_TotalMissTime = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            GenerateShootingTargets();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            // Uses the curTarget from StartTrain, so this expects the drill to have started.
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
        /// Precision is hover time over all tracked time, rounded to two places, e.g. 30 s and 10 s
        /// give 0.75. AverageTimeOnTarget receives the total hover seconds.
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
