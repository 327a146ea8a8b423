/*
 * Runs a free-form shooting drill whose green sphere targets sit at fixed positions read from a
 * JSON array in StreamingAssets. StartTrain clears all state, loads the positions and spawns one
 * target for each position. Each click on a target counts a hit, destroys that target and
 * schedules a replacement with a 0.5 delay. The replacement takes the first configured position
 * that no live target occupies. Clicks that hit nothing count as misses, and CalculateTrainResult
 * turns the hit, miss and spawn counters into the result metrics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 自定义训练
    /// </summary>
    public class CustomizeTrainHandle : BaseTrainHandle
    {
        private double score = 0;
        private double totalHitNum = 0;
        private double totalTargetNum = 0;
        private double missHitNum = 0;
        private int maxTargetNum = 3;
        /// <summary>
        /// Every replacement timer scheduled since the last reset, kept so that pause, continue and
        /// reset can reach all of them.
        /// </summary>
        private List<TimeTask> generateTargetTimeTasks = new List<TimeTask>();

        /// <summary>
        /// Live targets; GetPosition checks their positions to find a free configured spot.
        /// </summary>
        private List<Target.SphereShotTarget> curTargets = new List<Target.SphereShotTarget>();
        private List<Vector3> configPositions = new List<Vector3>();
        private readonly string configJsonPath = System.IO.Path.Combine(Application.streamingAssetsPath, "ShotSimulatorCustomizeTrainConfig.json");

        public CustomizeTrainHandle(BaseTrainCallBack callBack, Info.BaseTrainInfo info, DifficultyType difficultyType) : base(callBack, info, difficultyType)
        {
            this.SetShotTargetInteractiveEvent(Target.ShotTargetInteractiveType.OnClick, OnShottedTargetEvent);
        }

        /// <summary>
        /// Reads each array element's x, y and z fields as strings and converts them to floats.
        /// Entries are appended, so the list must be cleared first, as ResetTrain does, or
        /// positions would repeat.
        /// </summary>
        private void InitConfig()
        {
            JsonData configJson = FileTool.ReadJson(configJsonPath);
            for (int i = 0; i < configJson.Count; i++)
            {
                JsonData data = configJson[i];
                float x = Convert.ToSingle(data["x"].ToString());
                float y = Convert.ToSingle(data["y"].ToString());
                float z = Convert.ToSingle(data["z"].ToString());
                configPositions.Add(new Vector3(x, y, z));
            }
        }

        protected override void ResetTrain()
        {
            ResetTarget();
            for (int i = 0; i < generateTargetTimeTasks.Count; i++)
            {
                TimerSystem.GetInstance().RemoveTimeTask(generateTargetTimeTasks[i]);
            }
            // Clearing the list after removing the tasks means pause and continue no longer touch
            // them.
            generateTargetTimeTasks.Clear();
            configPositions.Clear();
            score = 0;
            totalHitNum = 0;
            totalTargetNum = 0;
            missHitNum = 0;
        }

        public override void StartTrain()
        {
            base.StartTrain();
            // The reset runs before InitConfig so the cleared list is refilled exactly once. It
            // also runs before InitShotTargets so curTargets starts empty.
            ResetTrain();
            InitConfig();
            InitShotTargets();
        }
        public override void PauseTrain()
        {
            base.PauseTrain();

            foreach (var timer in generateTargetTimeTasks)
            {
                timer.pause = true;
            }
        }

        public override void ContinueTrain()
        {
            base.ContinueTrain();

            foreach (var timer in generateTargetTimeTasks)
            {
                timer.pause = false;
            }
        }

        public override void CalculateTrainResult()
        {
            // Each hit is worth 2 points. Example: 10 hits, 2 misses and a duration of 60 give
            // score 20, precision 10/12 = 0.83, TimeToKill 6 and Kill_Sec 0.17.
            score = totalHitNum * 2;
            SetResultMetricsDataValue(Info.MetricsType.Score, score);
            SetResultMetricsDataValue(Info.MetricsType.Precision, System.Math.Round(totalHitNum / (totalHitNum + missHitNum) , 2));
            SetResultMetricsDataValue(Info.MetricsType.TimeToKill, System.Math.Round(TrainInfo.duration / totalHitNum, 2));
            SetResultMetricsDataValue(Info.MetricsType.Kill_Sec, System.Math.Round(totalHitNum / TrainInfo.duration, 2));
            SetResultMetricsDataValue(Info.MetricsType.Target, totalTargetNum);
            SetResultMetricsDataValue(Info.MetricsType.KillTotal, totalHitNum);
        }

        /// <summary>
        /// A null target means the click hit no target, which counts as a miss.
        /// </summary>
        private void OnShottedTargetEvent(Target.BaseShotTarget target)
        {
            if (target != null)
            {
                totalHitNum++;
                // The target leaves curTargets at once, so its position is already free when the
                // replacement spawns.
                DestroyShootTarget(target as Target.SphereShotTarget);
                // A one-shot replacement with a 0.5 delay, stored so that it can be paused or
                // cancelled.
                generateTargetTimeTasks.Add(TimerSystem.GetInstance().AddTimeTask(GenerateShotTarget, 0.5f, 1));
            }
            else
            {
                missHitNum++;
            }
        }

        private void InitShotTargets()
        {
            // After a reset curTargets is empty, so this spawns one target for each configured
            // position.
            int needGenerateTargetNum = configPositions.Count - curTargets.Count;
            for (int i = 0; i < needGenerateTargetNum; i++)
            {
                GenerateShotTarget();
            }
        }

        private void GenerateShotTarget()
        {
            var sphereTarget = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SphereTarget")).GetComponent<Target.SphereShotTarget>();
            sphereTarget.IsRunning = true;
            sphereTarget.onClickCanChangeColor = false;
            sphereTarget.onHoveringCanChangeColor = false;
            sphereTarget.defaultColor = Color.green;
            sphereTarget.Init(1, Target.ReduceHealthTriggerType.OnClick, false, Target.ReduceHealthType.Per, Target.MotionType.None, GetPosition(), null, 5);
            curTargets.Add(sphereTarget);
            // Counts every spawn, including replacements, for the Target metric.
            totalTargetNum++;
        }

        /// <summary>
        /// Returns the first configured position, in file order, that no live target stands on.
        /// When every position is taken it falls back to the origin.
        /// </summary>
        private Vector3 GetPosition()
        {
            for (int i = 0; i < configPositions.Count; i++)
            {
                if (!CurrentTargetsIsPos(configPositions[i]))
                {
                    return configPositions[i];
                }
            }
            return Vector3.zero;
        }

        private bool CurrentTargetsIsPos(Vector3 pos)
        {
            for(int i = 0; i < curTargets.Count; i++)
            {
                // Unity's Vector3 == treats nearly equal vectors as equal, so tiny float
                // differences after placement still match.
                if(curTargets[i].transform.position == pos)
                {
                    return true;
                }
            }
            return false;
        }


        private void DestroyShootTarget(Target.SphereShotTarget target)
        {
            if (target != null)
            {
                curTargets.Remove(target);
                // IsRunning is cleared first because Unity's Destroy only takes effect at the end
                // of the frame.
                target.IsRunning = false;
                UnityEngine.Object.Destroy(target.gameObject);
            }
        }

        /// <summary>
        /// Destroys every live target and leaves the counters untouched.
        /// </summary>
        private void ResetTarget()
        {
            for (int i = 0; i < curTargets.Count; i++)
            {
                curTargets[i].IsRunning = false;
                UnityEngine.Object.Destroy(curTargets[i].gameObject);
            }
            curTargets.Clear();
        }
    }

}
