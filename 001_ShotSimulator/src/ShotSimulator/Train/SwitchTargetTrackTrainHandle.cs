/*
 * Runs a tracking drill with three sphere targets at once, each sliding between fixed left and
 * right screen points at its own height. The heights come from a three-value pool that StartTrain
 * picks by difficulty. A height is taken when a target is created and given back when it is
 * destroyed, so live targets hold different heights. Hovering a target pays a first-stage score
 * once per target. It pays a larger score when the target's health is used up; the target is then
 * replaced and the combo grows. Time off target triggers penalties each second, and hover and miss
 * totals feed a Precision metric refreshed on every change.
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
    /// Shared state: curTargets holds every live target. unSelectedY holds free heights and
    /// selectedY holds heights in use; together they split the difficulty's three values.
    /// firstTargets lists the live targets that have already paid the first-stage score.
    /// maxTargetNum is 3, matching the three values in each height list.
    /// </summary>
    public class SwitchTargetTrackTrainHandle : BaseTrainHandle
    {
        #region Data

        //难度数据
        private SwitchTargetTrackDifficultyData m_DifficultyData;
        //分数数据
        private SwitchTargetTrackTrainScoreData m_ScoreData;
        //场景最大目标数量
        private int maxTargetNum = 3;
        //惩罚时间记录
        private double punitiveTime;
        //当前目标
        private List<SphereShotTarget> curTargets = new List<SphereShotTarget>();
        //随机Y坐标1
        private List<float> randomYD1 = new List<float>() { -1.5f, -0.25f, 1f };
        //随机Y坐标2
        private List<float> randomYD2 = new List<float>() { -1.5f, 0.5f, 2.5f };
        //随机Y坐标3
        private List<float> randomYD3 = new List<float>() { -1.5f, 1.25f, 4 };
        //当前选择Y坐标
        private List<float> selectedY = new List<float>();
        //未被选择的Y坐标
        private List<float> unSelectedY = new List<float>();
        //第一次得分数据
        private List<SphereShotTarget> firstTargets = new List<SphereShotTarget>();
        //命中目标总时间
        private double m_TotalHoverTime = 0;
        /// <summary>
        /// Each write refreshes Precision; ResetTrain zeroes the backing field instead, so the
        /// update is skipped.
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

        public SwitchTargetTrackTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType) :
            base(callBack, info, difficultyType)
        {
            // All scoring, penalties and time totals are driven by these two callbacks.
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnHovering, OnHoveringTargetEvent);
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnNotEntering, OnNotHoveringEvent);

            //获取对应难度数据
            m_DifficultyData = info.GetDifficultyData<SwitchTargetTrackDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<SwitchTargetTrackTrainScoreData>(m_DifficultyType);
        }

        #region Process

        //初始化生成目标
        private void InitGenerateShotTargets()
        {
            // Called only from StartTrain. With three targets and a three-value pool, this takes
            // every height and leaves unSelectedY empty until a target is destroyed.
            for (int i = 0; i < maxTargetNum; i++)
            {
                GenerateShotTarget();
            }
        }

        //生成目标
        private void GenerateShotTarget()
        {
            // Builds one target on a free height and registers it in curTargets.
            GameObject targetGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            SphereShotTarget target = targetGo.GetComponent<SphereShotTarget>();
            //随机目标Y坐标
            float randY = RandomY();
            //取出所有横移点
            List<Vector3> moveMarks = new List<Vector3>();
            //位置范围
            Vector2 rangeX = new Vector2(-8, 8);
            Vector2 rangeY = new Vector2(-1.5f, 5);
            //左移点
            var leftMarke = ExtraTool.GetScreenOffsetPosition(new Vector2(0.25f, 0.5f), m_DifficultyData.targetDistance, rangeX, rangeY);
            //右移点
            var rightMarke = ExtraTool.GetScreenOffsetPosition(new Vector2(0.75f, 0.5f), m_DifficultyData.targetDistance, rangeX, rangeY);
            //根据每个目标不同的Y值更改
            leftMarke.y = randY;
            // Both marks keep only the x of screen points 0.25 and 0.75 at the difficulty's target
            // distance. Their y is replaced by the drawn height, so the path stays on that height.
            rightMarke.y = randY;
            // The start point is a random screen x between the two marks, also moved to the drawn
            // height, so targets begin at different places along their paths.
            var initPos = ExtraTool.GetScreenOffsetPosition(new Vector2(Random.Range(0.25f, 0.75f), 0.5f), m_DifficultyData.targetDistance, rangeX, rangeY);
            initPos.y = randY;
            moveMarks.Add(leftMarke);
            moveMarks.Add(rightMarke);
            target.onClickCanChangeColor = false;
            target.onHoveringCanChangeColor = true;
            target.defaultColor = ScreenEffectManager.GetInstance().GetTargetColor();
            target.onHoveringColor = Color.green;
            // The last argument is the difficulty's motionSpeed. The first argument 2 sits
            // alongside the hover handler's payouts at CurHealth 1 and 0.
            target.Init(2, ReduceHealthTriggerType.OnHovering, true,
                ReduceHealthType.Time, MotionType.Foreach, initPos, moveMarks, m_DifficultyData.motionSpeed);
            target.IsRunning = true;
            //备份创建目标
            curTargets.Add(target);
        }

        //随机中心目标Y坐标
        private float RandomY()
        {
            // Random.Range with int bounds excludes the upper one, so any index is valid while the
            // pool has values. With an empty pool the index is 0, and the list read throws.
            int randIndex = Random.Range(0, unSelectedY.Count);
            float randY = unSelectedY[randIndex];
            unSelectedY.RemoveAt(randIndex);
            selectedY.Add(randY);
            return randY;
        }

        //删除目标
        private void DestroyShootingTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                // Gives the height back to the free pool using the target's current y, which was
                // set from the drawn height for its start point and both marks.
                selectedY.Remove(target.transform.position.y);
                unSelectedY.Add(target.transform.position.y);
                curTargets.Remove(target);
                target.IsRunning = false;
                GameObject.Destroy(target.gameObject);
            }
        }

        #endregion

        #region Event

        private void OnHoveringTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                SphereShotTarget sphereTarget = target as SphereShotTarget;
                //给与珠子完全停在目标心上得分
                if (sphereTarget.CurHealth <= 0)
                {
                    //计算完全停在中心积分
                    int baseScore = Mathf.CeilToInt(m_ScoreData.secondBaseScore * comboNums * m_ScoreData.comboMul);
                    // The completion bonus is ceil(secondBaseScore x comboNums x comboMul) on top
                    // of the base; 10, 2 and 0.5 give 10 extra, 20 in all. The combo rises only
                    // after scoring.
                    IncreaseScore(m_ScoreData.secondBaseScore + baseScore);
                    // Removing the target keeps firstTargets limited to live targets.
                    firstTargets.Remove(sphereTarget);
                    // Destroying first returns the height to unSelectedY, which GenerateShotTarget
                    // then draws from. In the other order the pool would be empty.
                    DestroyShootingTarget(sphereTarget);
                    GenerateShotTarget();
                    //添加次数
                    comboNums++;
                }
                //给与珠子停在目标心上得分
                else if (sphereTarget.CurHealth <= 1 && !firstTargets.Contains(sphereTarget))
                {
                    // The first stage pays when CurHealth drops to 1 or below. Being listed in
                    // firstTargets blocks repeat payments for the same target.
                    firstTargets.Add(sphereTarget);
                    //计算停在中心积分
                    int baseScore = Mathf.CeilToInt(m_ScoreData.firstBaseScore * comboNums * m_ScoreData.comboMul);
                    IncreaseScore(m_ScoreData.firstBaseScore + baseScore);
                }
                // Hovering any target counts here, and it clears the shared penalty timer.
                TotalHoverTime += UnityEngine.Time.deltaTime;
                punitiveTime = 0;
            }
        }

        private void OnNotHoveringEvent(BaseShotTarget target)
        {
            //一秒后惩罚连击数归0 且逐渐扣分
            punitiveTime += UnityEngine.Time.deltaTime;
            // Repeats for each full second without a hover. With firstBaseScore 10 and
            // missPunitiveMul 0.5, it deducts 5 and resets the combo.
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

        //重置目标
        private void ResetTarget()
        {
            // Stops and destroys every live target. ResetTrain clears the height pools and
            // firstTargets separately.
            for (int i = 0; i < curTargets.Count; i++)
            {
                curTargets[i].IsRunning = false;
                GameObject.Destroy(curTargets[i].gameObject);
            }
            curTargets.Clear();
        }

        //设置当前目标可活动状态
        private void SetCurTargetsRunning(bool isRunning)
        {
            for (int i = 0; i < curTargets.Count; i++)
            {
                curTargets[i].IsRunning = isRunning;
            }
        }

        private void UpdatePrecision()
        {
            //计算精确度
            SetResultMetricsDataValue(MetricsType.Precision, System.Math.Round(TotalHoverTime / (TotalHoverTime + TotalMissTime), 2));
        }

        //重置
        protected override void ResetTrain()
        {
            // Both pools must be cleared, because StartTrain adds a difficulty list again; without
            // this, repeated starts would pile up duplicate heights. The time totals are zeroed
            // through their backing fields, so Precision is not recomputed.
            firstTargets.Clear();
            ResetTarget();
            punitiveTime = 0;
            selectedY.Clear();
            unSelectedY.Clear();
            m_TotalHoverTime = 0;
            m_TotalMissTime = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            // The pool is chosen from the difficulty data's own type. Any other value adds
            // nothing, and the first RandomY call would then read from an empty pool.
            switch (m_DifficultyData.difficultyType)
            {
                case DifficultyType.Standard:
                    unSelectedY.AddRange(randomYD1);
                    break;
                case DifficultyType.Advance:
                    unSelectedY.AddRange(randomYD2);
                    break;
                case DifficultyType.Professional:
                    unSelectedY.AddRange(randomYD3);
                    break;
            }

            InitGenerateShotTargets();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            // Stops motion flags on all live targets; ContinueTrain sets them back on.
            SetCurTargetsRunning(false);
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();
            SetCurTargetsRunning(true);
        }

        #endregion

        #region Calculate

        /// <summary>
        /// Precision is hover time over all tracked time, rounded to two places; 30 s on and 10 s
        /// off give 0.75. AverageTimeOnTarget receives the total hover seconds.
        /// </summary>
        public override void CalculateTrainResult()
        {
            //计算精确度
            SetResultMetricsDataValue(MetricsType.Precision, System.Math.Round(TotalHoverTime / (TotalHoverTime + TotalMissTime), 2));
            //计算对准目标的平均时间
            SetResultMetricsDataValue(MetricsType.AverageTimeOnTarget, System.Math.Round(TotalHoverTime, 2));
        }

        #endregion
    }
}
