/*
 * Runs a colour memory drill. In the observe step, four or five spheres in distinct random colours
 * appear at random spots for observeTime; they are initialised without an on-click health trigger.
 * After a 0.5 blank interval, the judge step redraws the same spots with one sphere switched to a
 * colour that was not shown. Only shots in the judge step count: shooting the newly introduced
 * colour is a correct decision and any other sphere a wrong one, and either hit starts a new
 * observe round. The timers chain observe, then interval, then judge, so pause and continue must
 * reach both.
 */
using System.Collections.Generic;
using UnityEngine;
using ShotSimulator.Tool;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 记忆训练
    /// </summary>
    public class MemoryShotTrainHandle : BaseTrainHandle
    {
        private Color curTargetColor = Color.white;
        /// <summary>
        /// Round counter that alternates the sphere count between the entries of generateTargetNum.
        /// </summary>
        private int curGenerateTargetNumIndex = 0;
        /// <summary>
        /// Depth is chosen once per round, so all spheres in a round share it.
        /// </summary>
        private float curTargetDistance = 0;
        private JudgeShotStep curStep = JudgeShotStep.Observe;
        private TimeTask m_ObserveTimer = null;
        private TimeTask m_IntervalTimer = null;

        private Info.MemoryShotTrainDifficultyData m_DifficultyData = null;
        private Info.MemoryShotTrainScoreData m_ScoreData = null;
        protected float totalReactionTime = 0;
        private float invalidDecisionNums = 0;
        private float validityDecisionNums = 0;
        /// <summary>
        /// The base task timer's remainingTime at the moment the judge step opened; each shot's
        /// reaction time is measured from it.
        /// </summary>
        private float curObaserveFinishTime = 0;

        private double m_TotalHitNum = 0;
        private double TotalHitNum
        {
            get { return m_TotalHitNum; }
            set { m_TotalHitNum = value; UpdatePrecision(); }
        }
        private double m_MissHitNum = 0;
        private double MissHitNum
        {
            get { return m_MissHitNum; }
            set { m_MissHitNum = value; UpdatePrecision(); }
        }

        /// <summary>
        /// Seven candidate colours; each round draws the hidden colour and the shown ones from this
        /// list without repeats.
        /// </summary>
        private List<Color> RandomColors = new List<Color>()
        {
            Color.red,
            Color.yellow,
            Color.green,
            Color.blue,
            new Color(255 / 255f,165f / 255,0/255f),
            new Color(148f / 255,0,211f/255),
            new Color(255f / 255f,192f / 255f,203f / 255f)
        };
        /// <summary>
        /// Colours shown in the current observe step, in the same order as generateTargetPos.
        /// </summary>
        private List<Color> falseColors = new List<Color>();
        private List<int> generateTargetNum = new List<int>() { 4, 5 };
        /// <summary>
        /// Positions of the observe spheres, reused by index in the judge step.
        /// </summary>
        private List<Vector3> generateTargetPos = new List<Vector3>();
        private List<Target.SphereShotTarget> curTargets = new List<Target.SphereShotTarget>();

        public MemoryShotTrainHandle(BaseTrainCallBack callBack, Info.BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            this.SetShotTargetInteractiveEvent(Target.ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);

            m_DifficultyData = info.GetDifficultyData<Info.MemoryShotTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<Info.MemoryShotTrainScoreData>(m_DifficultyType);
        }

        protected override void ResetTrain()
        {
            ResetTarget();
            curTargetColor = Color.white;
            curStep = JudgeShotStep.Observe;
            TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
            // Both chained timers are removed so that neither fires into a fresh run.
            TimerSystem.GetInstance().RemoveTimeTask(m_IntervalTimer);
            m_IntervalTimer = null;
            falseColors.Clear();
            curGenerateTargetNumIndex = 0;
            generateTargetPos.Clear();
            curTargetDistance = 0;
            totalReactionTime = 0;
            invalidDecisionNums = 0;
            validityDecisionNums = 0;
            curObaserveFinishTime = 0;
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();

            SwitchTrainStep(JudgeShotStep.Observe);
        }

        public override void PauseTrain()
        {
            base.PauseTrain();

            // Between observe and judge the interval timer is the live one, so both timers are
            // paused.
            if (m_ObserveTimer != null)
                m_ObserveTimer.pause = true;
            if (m_IntervalTimer != null)
                m_IntervalTimer.pause = true;
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();

            if (m_ObserveTimer != null)
                m_ObserveTimer.pause = false;
            if (m_IntervalTimer != null)
                m_IntervalTimer.pause = false;
        }

        public override void CalculateTrainResult()
        {
            // Averages over correct and wrong picks. The judge step has no time limit in this
            // drill, so every decision comes from a shot. VisualMemory reports the raw count of
            // correct picks.
            SetResultMetricsDataValue(Info.MetricsType.ReactionTime, System.Math.Round(totalReactionTime / (invalidDecisionNums + validityDecisionNums), 2));
            SetResultMetricsDataValue(Info.MetricsType.DeactionAccurancy, System.Math.Round(validityDecisionNums / (invalidDecisionNums + validityDecisionNums), 2));
            SetResultMetricsDataValue(Info.MetricsType.VisualMemory, validityDecisionNums);
        }

        /// <summary>
        /// 更新准确率
        /// </summary>
        private void UpdatePrecision()
        {
            double totalNum = TotalHitNum + MissHitNum;
            double precision = 0;
            if (totalNum != 0)
            {
                precision = System.Math.Round(TotalHitNum / totalNum, 2);
            }
            SetResultMetricsDataValue(Info.MetricsType.Precision, precision);
        }

        /// <summary>
        /// 被射击靶子事件
        /// </summary>
        /// <param name="target">null则是未射击圆环</param>
        private void OnShottedTargetEvent(Target.BaseShotTarget target)
        {
            // Clicks outside the judge step are ignored, so neither observe spheres nor empty
            // shots then have any effect.
            if (curStep == JudgeShotStep.Judge)
            {
                if (target != null)
                {
                    // Scoring must come before the switch, because the new observe step replaces
                    // curTargetColor.
                    CalculateShootResult((target as Target.SphereShotTarget).defaultColor);
                    SwitchTrainStep(JudgeShotStep.Observe);
                    TotalHitNum++;
                }
                else
                {
                    // A miss resets the combo and lowers precision but costs no score.
                    comboNums = 0;
                    MissHitNum++;
                }
            }
        }

        /// <summary>
        /// 切换训练阶段
        /// </summary>
        private void SwitchTrainStep(JudgeShotStep step)
        {
            ResetTarget();
            curStep = step;
            switch (curStep)
            {
                case JudgeShotStep.Observe:
                    ExecuteObserveStepTarget();
                    break;
                case JudgeShotStep.Judge:
                    ExecuteJudgeStepTarget();
                    break;
            }
        }


        private void ExecuteObserveStepTarget()
        {
            generateTargetPos.Clear();
            falseColors.Clear();
            falseColors.AddRange(RandomColors);
            falseColors.FisherYatesShuffle();
            // The first shuffled colour is never shown in this step; it is the one that appears in
            // the judge step.
            curTargetColor = falseColors[0];
            falseColors.RemoveAt(0);
            // Trims the shown colours from the front down to the round's count. Example: 6 colours
            // remain after the hidden one, so round 0 removes 2 to keep 4 and round 1 removes 1 to
            // keep 5.
            for (int i = falseColors.Count - generateTargetNum[curGenerateTargetNumIndex % generateTargetNum.Count]; i > 0; i--)
            {
                falseColors.RemoveAt(0);
            }
            // Unity's float Random.Range includes both ends, so the depth is 5 to 7.
            curTargetDistance = Random.Range(5f, 7f);
            for (int i = 0; i < falseColors.Count; i++)
            {
                var sphereTarget = Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget")).GetComponent<Target.SphereShotTarget>();
                curTargets.Add(sphereTarget);
                sphereTarget.onClickCanChangeColor = false;
                sphereTarget.onHoveringCanChangeColor = false;
                sphereTarget.defaultColor = falseColors[i];
                Vector3 pos = RandomPosition();
                // Positions are recorded in draw order so that the judge step can put a sphere
                // back on the same spot.
                generateTargetPos.Add(pos);
                sphereTarget.Init(1, Target.ReduceHealthTriggerType.None, false, Target.ReduceHealthType.Per, Target.MotionType.None, pos, null, 5);

                sphereTarget.IsRunning = true;
            }
            // Incremented after drawing, so the next round uses the other count.
            curGenerateTargetNumIndex++;

            // When observeTime passes, the spheres are cleared and the judge step follows after
            // the interval.
            m_ObserveTimer = TimerSystem.GetInstance().AddTimeTask(ObserveTimeOut, m_DifficultyData.observeTime, 1);
        }

        private void ExecuteJudgeStepTarget()
        {
            // The best-hit window starts only when the judge step opens, not during observation.
            StartBestHitTimer();
            // One random slot gets the hidden colour and every other slot keeps its observed
            // colour, so exactly one sphere has changed.
            int curTargetPosIndex = Random.Range(0, falseColors.Count);
            for (int i = 0; i < falseColors.Count; i++)
            {
                var sphereTarget = Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget")).GetComponent<Target.SphereShotTarget>();
                curTargets.Add(sphereTarget);
                sphereTarget.IsRunning = true;
                sphereTarget.onClickCanChangeColor = false;
                sphereTarget.onHoveringCanChangeColor = false;
                sphereTarget.defaultColor = i == curTargetPosIndex ? curTargetColor : falseColors[i];
                sphereTarget.Init(1, Target.ReduceHealthTriggerType.OnClick, false, Target.ReduceHealthType.Per, Target.MotionType.None, generateTargetPos[i], null, 5);
            }
        }

        /// <summary>
        /// 观察阶段计时器到计时
        /// </summary>
        private void ObserveTimeOut()
        {
            // The spheres vanish for the 0.5 interval before the judge step redraws them.
            ResetTarget();
            m_IntervalTimer = TimerSystem.GetInstance().AddTimeTask(IntervalTimerTimeOut, 0.5f, 1);
        }

        private void IntervalTimerTimeOut()
        {
            // Records the base timer just before the judge spheres appear.
            curObaserveFinishTime = m_TaskTimer.remainingTime;
            SwitchTrainStep(JudgeShotStep.Judge);
        }

        private void CalculateShootResult(Color color)
        {
            if (curTargetColor == color)
            {
                validityDecisionNums++;
                // Example: base 10, comboNums 2 and comboMul 0.2 add ceil(4) = 4, and a best hit
                // with bestHitMul 0.5 adds 5, so the pick earns 19. There is no random spread in
                // this drill.
                var comboFar = Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * comboNums * m_ScoreData.comboMul);
                var bestFar = m_IsBestHit ? Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * m_ScoreData.bestHitMul) : 0;
                IncreaseScore(m_ScoreData.doubleWheelBaseScore + comboFar + bestFar);
                comboNums++;
            }
            else
            {
                invalidDecisionNums++;
                comboNums = 0;
                // A wrong pick deducts ceil(base × doubleWheelFalsePunitiveMul); for example, 10 ×
                // 0.4 deducts 4.
                var deductFarScores = Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * m_ScoreData.doubleWheelFalsePunitiveMul);
                IncreaseScore(deductFarScores * -1);
            }
            // The difference between the base task timer's remainingTime when the judge step
            // opened and its value at this shot.
            totalReactionTime += curObaserveFinishTime - m_TaskTimer.remainingTime;
        }

        private Vector3 RandomPosition()
        {
            var existTargetPositions = curTargets.GetGameObjectWorldPosition();

            //xy坐标
            Vector2 widthHeightDistanceRange = new Vector2(-4, 4);
            // The value (-4, 4) is passed third and (-1.5, 1.5) fourth: the same values in the
            // same slots as the judge drill's Standard difficulty.
            Vector2 distanceRange = new Vector2(-1.5f, 1.5f);
            var leftBottomPosition = Tool.ExtraTool.GetScreenOffsetPosition(Tool.ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset, curTargetDistance, widthHeightDistanceRange, distanceRange);
            var rightTopPosition = Tool.ExtraTool.GetScreenOffsetPosition(Tool.ExtraTool.Sphere_Diameter1_ScreenRightTopOffset, curTargetDistance, widthHeightDistanceRange, distanceRange);
            bool hasPosition = Tool.ExtraTool.TryGetNonOverlapRamdonPos(existTargetPositions, leftBottomPosition, rightTopPosition, 1, out var newPosition);
            // If no free spot is found, the sphere falls back to straight ahead at this round's
            // depth.
            return hasPosition ? newPosition : new Vector3(0f, 0f, curTargetDistance);
        }

        private void ResetTarget()
        {
            for (int i = 0; i < curTargets.Count; i++)
            {
                curTargets[i].IsRunning = false;
                Object.Destroy(curTargets[i].gameObject);
            }
            curTargets.Clear();
        }
    }

}
