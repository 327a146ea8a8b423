/*
 * Runs a two-step colour judgement drill that alternates between an observe step showing one
 * sphere and a judge step showing two. Shooting the observe sphere stores its colour. The judge
 * step then shows a sphere of that colour and one of the other colour, and the player must shoot
 * the matching one before a timer of observeTime runs out. Every step switch destroys the old
 * spheres, restarts the base best-hit timer and spawns the new ones. Hits, misses, timeouts and
 * wrong picks add or deduct score and feed the combo, precision, reaction-time and
 * decision-accuracy figures.
 */
using System.Collections.Generic;
using UnityEngine;
using ShotSimulator.Tool;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 判断训练模式
    /// </summary>
    public class JudgeShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// Colour stored from the last observe hit. It is white before the first hit, so the first
        /// observe sphere may be either colour.
        /// </summary>
        private Color curTargetColor = Color.white;
        private JudgeShotStep curStep = JudgeShotStep.Observe;
        /// <summary>
        /// Judge-step timeout task, also read to measure reaction time.
        /// </summary>
        private TimeTask m_ObserveTimer = null;

        private Info.JudgeShotTrainDifficultyData m_DifficultyData = null;
        private Info.JudgeShotTrainScoreData m_ScoreData = null;
        protected float totalReactionTime = 0;
        /// <summary>
        /// Counts wrong picks and timeouts, while validityDecisionNums counts correct picks. Both
        /// are float, so the result ratios are not integer divisions.
        /// </summary>
        private float invalidDecisionNums = 0;
        private float validityDecisionNums = 0;
        private double m_TotalHitNum = 0;
        /// <summary>
        /// Setting either counter through its property republishes precision at once. ResetTrain
        /// writes the backing fields directly and so does not republish.
        /// </summary>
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
        /// There are only two colours, so RandomTargetColorType, which rejects curTargetColor,
        /// returns the other one whenever curTargetColor is red or green.
        /// </summary>
        private List<Color> colors = new List<Color>()
        {
            Color.red,
            Color.green
        };
        private List<Target.SphereShotTarget> curTargets = new List<Target.SphereShotTarget>();

        public JudgeShotTrainHandle(BaseTrainCallBack callBack, Info.BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            this.SetShotTargetInteractiveEvent(Target.ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);

            m_DifficultyData = info.GetDifficultyData<Info.JudgeShotTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<Info.JudgeShotTrainScoreData>(m_DifficultyType);
        }

        protected override void ResetTrain()
        {
            ResetTarget();
            curTargetColor = Color.white;
            curStep = JudgeShotStep.Observe;
            // Cancels a pending judge timeout so that it cannot switch steps after the reset.
            TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
            m_ObserveTimer = null;
            totalReactionTime = 0;
            invalidDecisionNums = 0;
            validityDecisionNums = 0;
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();

            // Opens with the observe step; no judge timer exists until the first judge step.
            SwitchTrainStep(JudgeShotStep.Observe);
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();

            if (m_ObserveTimer != null)
                m_ObserveTimer.pause = false;
        }

        public override void PauseTrain()
        {
            base.PauseTrain();

            if (m_ObserveTimer != null)
                m_ObserveTimer.pause = true;
        }

        public override void CalculateTrainResult()
        {
            // Both figures average over all decisions: correct, wrong and timed out. Example: 8
            // correct, 2 wrong or late and 12 s of total reaction time give ReactionTime 1.2 and
            // DeactionAccurancy 0.8.
            SetResultMetricsDataValue(Info.MetricsType.ReactionTime, System.Math.Round(totalReactionTime / (invalidDecisionNums + validityDecisionNums), 2));
            SetResultMetricsDataValue(Info.MetricsType.DeactionAccurancy, System.Math.Round(validityDecisionNums / (invalidDecisionNums + validityDecisionNums), 2));
        }

        /// <summary>
        /// 更新准确率
        /// </summary>
        private void UpdatePrecision()
        {
            // Example: 9 hits and 3 misses give 0.75. With no shots yet the metric is 0, which
            // avoids dividing by zero.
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
            if (target != null)
            {
                TotalHitNum++;

                // Scoring runs before the timer is removed and before the step switches, because
                // judge scoring reads the timer's elapsed time and the current step.
                CalculateShootingResult((target as Target.SphereShotTarget).defaultColor);
                TimerSystem.GetInstance().RemoveTimeTask(m_ObserveTimer);
                // Any hit, of the right colour or the wrong one, moves play to the other step.
                var step = curStep == JudgeShotStep.Judge ? JudgeShotStep.Observe : JudgeShotStep.Judge;
                SwitchTrainStep(step);
            }
            else
            {
                //连击数清除,减分
                comboNums = 0;
                // The penalty depends on the step in which the miss happened. Unity's integer
                // Random.Range excludes its upper bound, so -2..1 is added. Example: base 10 and
                // multiplier 0.5 deduct 3 to 6.
                int deductFarScores = 0;
                switch (curStep)
                {
                    case JudgeShotStep.Observe:
                        deductFarScores = Mathf.CeilToInt(m_ScoreData.singleWheelBaseScore * m_ScoreData.singleWheelMissPunitiveMul) + Random.Range(-2, 2);
                        break;
                    case JudgeShotStep.Judge:
                        deductFarScores = Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * m_ScoreData.doubleWheelMissPunitiveMul) + Random.Range(-2, 2);
                        break;
                }

                // Deductions go through IncreaseScore with a negated amount.
                IncreaseScore(deductFarScores * -1);
                MissHitNum++;
            }
        }

        /// <summary>
        /// 切换训练阶段
        /// </summary>
        private void SwitchTrainStep(JudgeShotStep step)
        {
            // Old spheres are destroyed first, so curTargets holds only the new step's spheres
            // when RandomPosition reads their positions.
            ResetTarget();

            curStep = step;
            // The best-hit window restarts on every step, observe and judge alike.
            StartBestHitTimer();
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
            var sphereTarget = Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget")).GetComponent<Target.SphereShotTarget>();
            sphereTarget.onClickCanChangeColor = false;
            sphereTarget.onHoveringCanChangeColor = false;
            sphereTarget.defaultColor = RandomTargetColorType();
            // The observe sphere always sits straight ahead at the difficulty's target distance.
            var pos = new Vector3(0f, 0f, m_DifficultyData.targetDistance);
            sphereTarget.Init(1, Target.ReduceHealthTriggerType.OnClick, false, Target.ReduceHealthType.Per, Target.MotionType.None, pos, null, 5);

            curTargets.Add(sphereTarget);


            sphereTarget.IsRunning = true;
        }

        private void ExecuteJudgeStepTarget()
        {
            for (int i = 0; i < 2; i++)
            {
                var sphereTarget = Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget")).GetComponent<Target.SphereShotTarget>();
                curTargets.Add(sphereTarget);
                sphereTarget.IsRunning = true;
                sphereTarget.onClickCanChangeColor = false;
                sphereTarget.onHoveringCanChangeColor = false;
                // Sphere 0 carries the stored colour and sphere 1 a different one, so exactly one
                // sphere is correct. Both positions are random, so the matching sphere can appear
                // on either side.
                sphereTarget.defaultColor = i == 0 ? curTargetColor : RandomTargetColorType();
                sphereTarget.Init(1, Target.ReduceHealthTriggerType.OnClick, false, Target.ReduceHealthType.Per, Target.MotionType.None, RandomPosition(), null, 5);
            }

            // One-shot timer of observeTime; if it fires before a hit, ObserveTimeOut counts a
            // late decision.
            m_ObserveTimer = TimerSystem.GetInstance().AddTimeTask(ObserveTimeOut, m_DifficultyData.observeTime, 1);
        }

        /// <summary>
        /// 出现双瞄准看时间到了未射击 
        /// </summary>
        private void ObserveTimeOut()
        {
            // A timeout counts as a wrong decision, with the full observeTime as its reaction
            // time.
            invalidDecisionNums++;
            totalReactionTime += m_DifficultyData.observeTime;

            comboNums = 0;
            // Uses the separate timeout multiplier. Example: base 10 and multiplier 0.3 deduct
            // ceil(3) plus -2..1, which is 1 to 4.
            var deductFarScores = Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * m_ScoreData.doubleWheelOutTimePunitiveMul) + Random.Range(-2, 2);
            IncreaseScore(deductFarScores * -1);

            SwitchTrainStep(JudgeShotStep.Observe);
        }

        private void CalculateShootingResult(Color color)
        {
            switch (curStep)
            {
                case JudgeShotStep.Observe:
                    CalculateObserveStepResult(color);
                    break;
                case JudgeShotStep.Judge:
                    CalculateJudgeStepResult(color);
                    break;
            }
        }


        /// <summary>
        /// 观察阶段的射击结果
        /// </summary>
        private void CalculateObserveStepResult(Color color)
        {
            // The shot colour becomes the one to match in the next judge step.
            curTargetColor = color;
            // The combo bonus grows with the streak before this hit. Example: base 10, comboNums 3
            // and comboMul 0.1 give 3. A best hit with bestHitMul 0.5 adds 5 plus -1..2, so the
            // hit earns 17 to 20 in all.
            var comboFar = Mathf.CeilToInt(m_ScoreData.singleWheelBaseScore * comboNums * m_ScoreData.comboMul);
            var bestFar = m_IsBestHit ? Mathf.CeilToInt(m_ScoreData.singleWheelBaseScore * m_ScoreData.bestHitMul) + Random.Range(-1, 3) : 0;

            IncreaseScore(m_ScoreData.singleWheelBaseScore + comboFar + bestFar);
            comboNums++;
        }

        /// <summary>
        /// 判断阶段的射击
        /// </summary>
        private void CalculateJudgeStepResult(Color color)
        {
            // The colour decides the pick; in the judge step sphere 0 always matches.
            if (curTargetColor == color)
            {
                validityDecisionNums++;
                var comboFar = Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * comboNums * m_ScoreData.comboMul);
                var bestFar = m_IsBestHit ? Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * m_ScoreData.bestHitMul) + Random.Range(-1, 3) : 0;
                IncreaseScore(m_ScoreData.doubleWheelBaseScore + comboFar + bestFar);
                comboNums++;
            }
            else
            {
                invalidDecisionNums++;
                //数同打错了，扣距离
                comboNums = 0;
                // Range(-3, 3) adds -3..2 to the wrong-pick penalty.
                var deductFarScores = Mathf.CeilToInt(m_ScoreData.doubleWheelBaseScore * m_ScoreData.doubleWheelFalsePunitiveMul) + Random.Range(-3, 3);
                IncreaseScore(deductFarScores * -1);
            }
            // delay minus remainingTime is the time elapsed since the judge spheres appeared.
            // Every judge step sets m_ObserveTimer, so it is not null when this runs.
            totalReactionTime += m_ObserveTimer.delay - m_ObserveTimer.remainingTime;
        }

        /// <summary>
        /// 随机靶子颜色类型
        /// </summary>
        private Color RandomTargetColorType()
        {
            // Keeps drawing until the colour differs from curTargetColor.
            Color color = colors[Random.Range(0, colors.Count)];
            while (color == curTargetColor)
            {
                color = colors[Random.Range(0, colors.Count)];
            }
            return color;
        }

        private Vector3 RandomPosition()
        {
            var existTargetPositions = curTargets.GetGameObjectWorldPosition();

            //距离摄像头的随机距离
            Vector2 distanceRange = Vector2.zero;
            //xy坐标
            Vector2 widthHeightDistanceRange = Vector2.zero;

            // Each higher difficulty widens the random ranges; any other difficulty leaves both
            // ranges at zero.
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    distanceRange = new Vector2(-4, 4);
                    widthHeightDistanceRange = new Vector2(-1.5f, 1.5f);
                    break;
                case DifficultyType.Advance:
                    distanceRange = new Vector2(-8, 8);
                    widthHeightDistanceRange = new Vector2(-1.5f, 3.5f);
                    break;
                case DifficultyType.Professional:
                    distanceRange = new Vector2(-8, 8);
                    widthHeightDistanceRange = new Vector2(-1.5f, 5f);
                    break;
            }
            var leftBottomPosition = Tool.ExtraTool.GetScreenOffsetPosition(Tool.ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset, m_DifficultyData.targetDistance, distanceRange, widthHeightDistanceRange);
            var rightTopPosition = Tool.ExtraTool.GetScreenOffsetPosition(Tool.ExtraTool.Sphere_Diameter1_ScreenRightTopOffset, m_DifficultyData.targetDistance, distanceRange, widthHeightDistanceRange);
            // Existing sphere positions are passed so that the new sphere avoids them. If no spot
            // is found, it falls back to straight ahead at the target distance.
            bool hasPosition = Tool.ExtraTool.TryGetNonOverlapRamdonPos(existTargetPositions, leftBottomPosition, rightTopPosition, 1, out var newPosition);
            return hasPosition ? newPosition : new Vector3(0f, 0f, m_DifficultyData.targetDistance);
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
