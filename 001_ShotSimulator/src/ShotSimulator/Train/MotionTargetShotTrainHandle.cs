/*
 * Runs a training mode that shows one sphere target at a time, alternating between a still target
 * straight ahead and a moving one, and scores each click. GenerateShotTargets creates each target
 * and starts the best-hit timer. OnClickTargetEvent scores hits and misses, and replaces a target
 * once its health reaches zero. The hit and miss counters feed a rounded precision metric through
 * their property setters. ResetTrain clears that state between runs, and CalculateTrainResult
 * turns the kill and target counts into kill-rate metrics at the end.
 */
using System.Collections.Generic;
using ProjectBase;
using ShotSimulator.Screen;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace ShotSimulator.Train
{
    public class MotionTargetShotTrainHandle : BaseTrainHandle
    {
        /// <summary>
        /// The only live target. It is replaced on each kill and paused or resumed together with
        /// the training.
        /// </summary>
        private SphereShotTarget curTarget;
        private MotionTargetShotTrainDifficultyData m_DifficultyData;
        private MotionTargetShotTrainScoreData m_ScoreData;
        private List<Vector2> m_CurBrokenLineOffset;
        /// <summary>
        /// Counts the targets created in this run. Its parity chooses between a still target and a
        /// moving one, and also chooses the base score.
        /// </summary>
        int roundIndex;
        // 总命中数
        private double m_TotalHitNum;
        // 未命中数
        private double m_MissHitNum;

        // 擊殺數
        private double totalKillNums;
        // 目標數
        private double totalTargetNums;

        List<Vector2> m_StandardBrokenLineOffset = new List<Vector2>()
        {
            new (0.35f,0.25f),new (0.4f,0.75f),new (0.45f,0.25f),new (0.5f,0.75f),new (0.55f,0.25f),new (0.6f,0.75f),new (0.65f,0.25f)
        };

        List<Vector2> m_AdvanceBrokenLineOffset = new List<Vector2>()
        {
            new (0.25f,0.25f),new (0.3f,0.75f),new (0.35f,0.25f),new (0.4f,0.75f),new (0.45f,0.25f),new (0.5f,0.75f),new (0.55f,0.25f),new (0.6f,0.75f),new (0.65f,0.25f),new (0.7f,0.75f),new (0.75f,0.25f)
        };
        
        List<Vector2> m_ProfessionalBrokenLineOffset = new List<Vector2>()
        {
            new (0.3f,0.75f),new (0.35f,0.25f),new (0.4f,0.75f),new (0.45f,0.25f),new (0.5f,0.75f),new (0.55f,0.25f),new (0.6f,0.75f),new (0.65f,0.25f),new (0.7f,0.75f)
        };

        /// <summary>
        /// Writes go through the setter so the precision metric is recomputed on every hit.
        /// ResetTrain writes the backing field directly, so a reset leaves the last published
        /// precision untouched.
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

        public MotionTargetShotTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info,
            DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            SetShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick,OnClickTargetEvent);
            m_DifficultyData = info.GetDifficultyData<MotionTargetShotTrainDifficultyData>(m_DifficultyType);
            m_ScoreData = info.GetScoreData<MotionTargetShotTrainScoreData>(m_DifficultyType);
        }

        /// <summary>
        /// Odd rounds place a still target at the centre, at targetDistance in depth. Even rounds
        /// build 20 random points and start a ping-pong motion from one of them at the difficulty's
        /// speed. For example, the first call sets roundIndex to 1 and gives a still target, and
        /// the second call sets it to 2 and gives a moving one.
        /// </summary>
        private void GenerateShotTargets()
        {

            roundIndex++;
            int type = roundIndex % 2;
            GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget"));
            curTarget = obj.GetComponent<SphereShotTarget>();
            // Hover and click colour changes are turned off here, so the colour chosen in the
            // settings stays visible on the target.
            curTarget.onClickCanChangeColor = false;
            curTarget.onHoveringCanChangeColor = false;
            curTarget.defaultColor = ScreenEffectManager.GetInstance().GetTargetColor();
            curTarget.onHoveringColor = Color.red;
            MotionType motionType = MotionType.None;
            List<Vector3> targetsPosList = new List<Vector3>();
            Vector3 curPos;
            if (type == 1)
            {
                motionType = MotionType.None;
                curPos = new Vector3(0, 0, m_DifficultyData.targetDistance);
            }
            else
            {
                motionType = MotionType.PingPong;
                for (int i = 0; i < 20; i++)
                {
                    targetsPosList.Add(RandomPosition());
                }
                // The integer Random.Range leaves out its upper bound, so the index falls in 0 to
                // 19 and always points into the list.
                curTarget.curTargetPosIndex = Random.Range(0, targetsPosList.Count);
                curPos = targetsPosList[curTarget.curTargetPosIndex];
            }
            curTarget.Init(1,ReduceHealthTriggerType.OnClick, false,
                ReduceHealthType.Per, motionType, curPos, targetsPosList, m_DifficultyData.speed);
            curTarget.IsRunning = true;
            
            totalTargetNums++; // 遊戲目標數+1
            // Each new target restarts the best-hit window, which later decides whether a hit
            // earns the bestHitMul bonus.
            StartBestHitTimer();
        }

        private Vector3 RandomPosition(int index)
        {
            Vector2 startTargetXOffset = Vector2.zero;
            Vector2 startTargetYOffset = Vector2.zero;
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    startTargetXOffset = new Vector2(-4, 4);
                    startTargetYOffset = new Vector2(-1.5f, 1.5f);
                    break;
                case DifficultyType.Advance:
                    startTargetXOffset = new Vector2(-8, 8);
                    startTargetYOffset = new Vector2(-1.5f, 3.5f);
                    break;
                case DifficultyType.Professional:
                    startTargetXOffset = new Vector2(-8, 8);
                    startTargetYOffset = new Vector2(-1.5f, 5);
                    break;
            }


            return ExtraTool.GetScreenOffsetPosition(m_CurBrokenLineOffset[index],
                m_DifficultyData.targetDistance, startTargetXOffset, startTargetYOffset);
        }
        
        private void ResetTarget()
        {
            if (curTarget != null)
            {
                curTarget.IsRunning = false;
                GameObject.Destroy(curTarget.gameObject);
                curTarget = null;
            }
        }

        private void DestroyShootTarget(SphereShotTarget target)
        {
            if (target != null)
            {
                target.IsRunning = false;
                GameObject.Destroy(target.gameObject);
            }
        }
        
        /// <summary>
        /// Builds world-space corner points for the bottom-left and top-right of the screen, at the
        /// target distance, using offset ranges set by difficulty. It then picks a random point
        /// between those two corners. A difficulty not matched by the switch keeps zero offsets.
        /// </summary>
        private Vector3 RandomPosition()
        {
            Vector2 startTargetXOffset = Vector2.zero;
            Vector2 startTargetYOffset = Vector2.zero;
            switch (m_DifficultyType)
            {
                case DifficultyType.Standard:
                    startTargetXOffset = new Vector2(-4, 4);
                    startTargetYOffset = new Vector2(-1.5f, 1.5f);
                    break;
                case DifficultyType.Advance:
                    startTargetXOffset = new Vector2(-8, 8);
                    startTargetYOffset = new Vector2(-1.5f, 3.5f);
                    break;
                case DifficultyType.Professional:
                    startTargetXOffset = new Vector2(-8, 8);
                    startTargetYOffset = new Vector2(-1.5f, 5f);
                    break;
            }

            var screenLeftBottomPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenLeftBottomOffset,
                m_DifficultyData.targetDistance, startTargetXOffset, startTargetYOffset);
            var screenRightTopPos = ExtraTool.GetScreenOffsetPosition(ExtraTool.Sphere_Diameter1_ScreenRightTopOffset,
                m_DifficultyData.targetDistance, startTargetXOffset, startTargetYOffset);
            return ExtraTool.RandomPosition(screenLeftBottomPos,screenRightTopPos);
        }
        
        /// <summary>
        /// 更新命中精度指标
        /// </summary>
        private void UpdatePrecision()
        {
            // Precision is hits divided by all clicks, rounded to two places. For example, 3 hits
            // and 1 miss give 0.75. When there are no clicks it stays 0, so nothing is divided by
            // zero.
            double sumHitNum = TotalHitNum + MissHitNum;
            double precision = 0;
            if (sumHitNum != 0)
            {
                precision = System.Math.Round( TotalHitNum / sumHitNum,2);
            }

            SetResultMetricsDataValue(MetricsType.Precision, precision);
        }

        protected override void ResetTrain()
        {
            // Destroys the current target before the counters are cleared, so StartTrain can
            // create a fresh one with roundIndex starting again from 1.
            ResetTarget();
            roundIndex = 0;
            m_TotalHitNum = 0;
            m_MissHitNum = 0;
            totalKillNums = 0;
            totalTargetNums = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            GenerateShotTargets();
        }

        public override void PauseTrain()
        {
            base.PauseTrain();
            curTarget.IsRunning = false;
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();
            curTarget.IsRunning = true;
        }

        public override void CalculateTrainResult()
        {
            // Kill_Sec divides kills by the training duration, and TimeToKill divides the duration
            // by kills. Both results are rounded to two decimal places.
            SetResultMetricsDataValue(MetricsType.Kill_Sec, System.Math.Round(totalKillNums / TrainInfo.duration,2));
            SetResultMetricsDataValue(MetricsType.KillTotal, totalKillNums);
            SetResultMetricsDataValue(MetricsType.TimeToKill, System.Math.Round(TrainInfo.duration / totalKillNums,2));
            SetResultMetricsDataValue(MetricsType.Target, totalTargetNums);
        }

        /// <summary>
        /// A null target means the click hit nothing and counts as a miss. Any other target counts
        /// as a hit, with combo and best-hit bonuses.
        /// </summary>
        private void OnClickTargetEvent(BaseShotTarget target)
        {
            if (target != null)
            {
                // This local shadows the curTarget field. The clicked target is destroyed through
                // the local, and the field is then pointed at the new target by
                // GenerateShotTargets.
                SphereShotTarget curTarget = target as SphereShotTarget;
                if (curTarget.CurHealth <= 0)
                {
                    totalKillNums++;
                    DestroyShootTarget(curTarget);
                    // This runs before the score lookup below, so on a kill roundIndex has already
                    // moved to the next target when the base score is chosen.
                    GenerateShotTargets();
                }
                int baseScore = 0;
                switch (roundIndex % 2)
                {
                    case 0:
                        baseScore = m_ScoreData.staticBaseScore;
                        break;
                    case 1:
                        baseScore = m_ScoreData.motionBaseScore;
                        break;
                }
                // Both bonuses scale the base score and are rounded up. For example, a base of 100
                // with 3 combo hits and a comboMul of 0.1 gives a bonus of 30.
                int comboScore = Mathf.CeilToInt(baseScore * comboNums * m_ScoreData.comboMul);
                int bestHitScore = m_IsBestHit ? Mathf.CeilToInt(baseScore * m_ScoreData.bestHitMul) : 0;
                IncreaseScore(baseScore + comboScore + bestHitScore);
                // Pre-increment through the property so the precision metric is refreshed. The
                // combo count rises only after this hit's bonus has been worked out.
                ++TotalHitNum;
                comboNums++;
                // 打中
            }
            else
            {
                // A miss resets the combo and takes away the base score times missPunitiveMul,
                // rounded up.
                MissHitNum++;
                comboNums = 0;
                int baseScore = 0;
                switch (roundIndex % 2)
                {
                    case 1:
                        baseScore = m_ScoreData.staticBaseScore;
                        break;
                    case 0:
                        baseScore = m_ScoreData.motionBaseScore;
                        break;
                }
                int missPunitiveScore = Mathf.CeilToInt(baseScore * m_ScoreData.missPunitiveMul);
                // 沒打中
                IncreaseScore(missPunitiveScore*-1);
            }

            
        }
    }
}
