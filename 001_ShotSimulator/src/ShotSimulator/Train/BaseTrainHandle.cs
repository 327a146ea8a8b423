/*
 * Drives one shooting-training session and is subclassed per training mode. Each subclass supplies
 * ResetTrain and CalculateTrainResult, and registers target handlers through
 * SetShotTargetInteractiveEvent. The expected order is construction, InitGunData, PrepareTrain,
 * StartTrain, optional PauseTrain/ContinueTrain, then CompleteTrain or ExitTrain; StartTrain
 * dereferences FirearmData, so InitGunData must come first. Shots and target contacts arrive
 * through the public OnEnteredTarget…OnNotEnteringTarget methods, which check IsRunning/IsPause
 * and the weapon rules before forwarding to the per-type handler. Lifecycle changes go to
 * BaseTrainCallBack listeners, while bullet, chamber, magazine and metric changes are broadcast as
 * named EventCenter events.
 */
using System;
using System.Collections.Generic;
using ProjectBase.Event;
using ShotSimulator.Event;
using ShotSimulator.Target;
using ShotSimulator.Tool;
using ShotSimulator.Train.Info;
using UnityEngine;

namespace ShotSimulator.Train
{
    /// <summary>
    /// Train基类处理器
    /// </summary>
    public abstract class BaseTrainHandle
    {
        /// <summary>
        /// May be null, in which case TriggerTrainEvent skips notification.
        /// </summary>
        private BaseTrainCallBack m_TrainCallBack;

        /// <summary>
        /// StartTrain uses this to decide whether the task timer ends the session; the
        /// CurrentNumber setter reads TrainInfo.finishType instead.
        /// </summary>
        public TrainTaskFinishType m_TrainTaskFinishType;           //训练任务类型  Time?Number

        /// <summary>
        /// StartTrain creates this in both modes, because SeparationMagazine and ReloadMagazine
        /// read its remainingTime.
        /// </summary>
        public TimeTask m_TaskTimer;                //训练时间计器

        private int currentNumber;                  //当前剩余个数  

        private BaseTrainInfo m_TrainInfo;         //训练信息数据，用于配置训练数据

        private BaseFirearmData m_FirearmData;      //训练所对应的 “武器”  信息

        private TrainResultData m_TrainResult;      //训练结果数据（完成度，得分，击杀数，击杀率等）

        public DifficultyType m_DifficultyType;     //训练难易程度

        private int Score;                         //训练得分

        /// <summary>
        /// Holds at most one handler per interaction type, because SetShotTargetInteractiveEvent
        /// replaces rather than combines.
        /// </summary>
        private Dictionary<ShotTargetInteractiveType, Action<BaseShotTarget>> m_InteractiveEvents = new Dictionary<ShotTargetInteractiveType, Action<BaseShotTarget>>();       //2D图像交互事件列表


        #region 计分规则需要的变量

        /// <summary>
        /// Restarted by StartBestHitTimer, removed in PrepareTrain, and paused or resumed with the
        /// session.
        /// </summary>
        private TimeTask m_BestHitTimer;            //最佳连击需要的计时器

        /// <summary>
        /// Stays true for 0.8 s after StartBestHitTimer; subclasses grant the best-hit bonus while
        /// it holds.
        /// </summary>
        protected bool m_IsBestHit;                 //当前是否成功命中
        /// <summary>
        /// 连击计数
        /// </summary>
        protected int comboNums;

        #endregion


        #region 滑套上膛指标用到的变量（部分场景）

        /// <summary>
        /// 是否已上膛
        /// </summary>
        private bool m_IsChambered;

        /// <summary>
        /// 换弹时计时器所指的时间
        /// </summary>
        protected float separationMagazineTime;                 

        #endregion


        /// <summary>
        /// 当前剩余个数（对象个数或者时间秒数  「可能是秒数」）
        /// </summary>
        public int CurrentNumber
        {
            get
            {
                return currentNumber;
            }
            // In Number mode every write publishes OnExecutingTrainDataUpdated and finishes the
            // session at zero or below. For example, with maxNumber 10 the tenth decrement reaches
            // 0 and runs CompleteTrain. In Time mode the setter only stores the value.
            protected set
            {
                currentNumber = value;
                //如果当前训练完成类型为个数时, 当个数为0时则本次训练结束
                if (TrainInfo != null && TrainInfo.finishType == TrainTaskFinishType.Number)
                {
                    ExecutingTrainEventData eventData = new ExecutingTrainEventData()
                    {
                        maxNumber = TrainInfo.maxNumber,
                        currentNumber = CurrentNumber,
                    };
                    EventCenter.GetInstance().RunEvent("OnExecutingTrainDataUpdated", eventData);

                    if (CurrentNumber <= 0)
                    {
                        CompleteTrain();
                    }
                }
            }
        }

        /// <summary>
        /// 训练配置信息
        /// </summary>
        public BaseTrainInfo TrainInfo { get => m_TrainInfo; private set => m_TrainInfo = value; }

        /// <summary>
        /// 是否处于进行中
        /// </summary>
        public bool IsRunning { get; protected set; }

        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsComplete { get; protected set; }

        /// <summary>
        /// 是否暂停
        /// </summary>
        public bool IsPause { get; protected set; }


        /// <summary>
        /// 弹匣内子弹数
        /// </summary>
        public int MagazineBulletNums
        {
            get => m_MagazineBulletNums;
            // Every write, including the refill in StartTrain, goes through OnBulletNumsChanged,
            // which clears the chamber at 0 and broadcasts the count.
            protected set
            {
                m_MagazineBulletNums = value;
                OnBulletNumsChanged();
            }
        }

        /// <summary>
        /// 弹匣内子弹数  => 数据表存储
        /// </summary>
        public int m_MagazineBulletNums;

        /// <summary>
        /// 是否已经上膛
        /// </summary>
        public bool IsChambered
        {
            get => m_IsChambered;
            // Every write broadcasts OnChamberStateUpdated, and a write of true also plays the
            // chamber sound.
            set
            {
                m_IsChambered = value;
                OnChamberStateUpdated();
            }
        }

        /// <summary>
        /// 训练所对应的“武器”
        /// </summary>
        public BaseFirearmData FirearmData
        {
            get => m_FirearmData;
            protected set => m_FirearmData = value;
        }

        /// <summary>
        /// Reads info.finishType and info.metrics at once, so info must not be null. The result
        /// object is created here once and reused across sessions through ResetMetricsDataValue.
        /// </summary>
        public BaseTrainHandle(BaseTrainCallBack callBack, BaseTrainInfo info, DifficultyType difficultyType)
        {
            m_TrainCallBack = callBack;
            TrainInfo = info;
            m_TrainTaskFinishType = info.finishType;          //从数据表中知道训练任务完成的方式 （时间或完成任务）
            m_DifficultyType = difficultyType;
            m_TrainResult = new TrainResultData(TrainInfo.metrics);      //训练结果(准确率，成绩等)  

        }

        /// <summary>
        /// 初始化当前训练项目的武器数据（例如训练手枪类型的训练，需要初始化手枪数据）
        /// </summary>
        /// <param name="gunData"></param>
        public void InitGunData(BaseFirearmData gunData)
        {
            this.FirearmData = gunData;
        }

        #region 训练流程

        /// <summary>
        /// Returns the session to a clean, not-running state. The subclass ResetTrain runs after
        /// the base counters and timers are cleared and before OnPrepare is raised.
        /// </summary>
        public virtual void PrepareTrain()
        {
            IsRunning = false;
            IsComplete = false;
            IsPause = false;
            // In Number mode this write goes through the CurrentNumber setter, so a maxNumber of 0
            // completes the session right here.
            CurrentNumber = TrainInfo.maxNumber;
            m_TrainResult.ResetMetricsDataValue();

            Score = 0;

            TimerSystem.GetInstance().RemoveTimeTask(m_BestHitTimer);
            m_BestHitTimer = null;
            m_IsBestHit = false;

            comboNums = 0;

            // Drops any timer left from an earlier run, so it cannot fire CompleteTrain into the
            // new session.
            TimerSystem.GetInstance().RemoveTimeTask(m_TaskTimer);
            ResetTrain();

            TriggerTrainEvent(TrainEventType.OnPrepare);
        }

        /// <summary>
        /// 开始训练
        /// </summary>
        public virtual void StartTrain()
        {
            IsRunning = true;

            TimerSystem.GetInstance().RemoveTimeTask(m_TaskTimer);
            if (m_TrainTaskFinishType == TrainTaskFinishType.Time)
            {
                // In Time mode the timer itself calls CompleteTrain after TrainInfo.duration
                // seconds.
                m_TaskTimer = TimerSystem.GetInstance().AddTimeTask(CompleteTrain, TrainInfo.duration, 1);
            }
            else
            {
                // The callback is null, so this timer only supplies remainingTime for magazine
                // timing.
                m_TaskTimer = TimerSystem.GetInstance().AddTimeTask(null, 18000, 1);            //18000( 5h )    有的场景会没有数字，只用时间进行控制
            }

            //如果需要消耗子弹时, 恢复弹匣内子弹数量
            if (TrainInfo.m_TrainFirearmConfig.isNeedConsumeBullet)
            {
                // When DontApplyFirearmConfig is true the capacity comes from the training config,
                // otherwise from the firearm data; OnBulletNumsChanged picks the reported capacity
                // the same way.
                if (TrainInfo.m_TrainFirearmConfig.DontApplyFirearmConfig)      //是否使用枪支标注的容量  false
                {
                    MagazineBulletNums = TrainInfo.m_TrainFirearmConfig.magazineCapacity;
                }
                else
                {
                    MagazineBulletNums = FirearmData.magazineCapacity;
                }
            }
            //是否需要的上膛动作
            if (FirearmData.needChambered)      
            {
                // This is set after the refill: a refill to 0 clears the chamber in
                // OnBulletNumsChanged, and this write then chambers it again.
                IsChambered = true;
            }

            // Listeners get OnStartTrain once ammo and chamber are ready; subclass overrides spawn
            // their targets only after this base method returns.
            TriggerTrainEvent(TrainEventType.OnStartTrain);

            //播放训练背景音效
            if (TrainInfo.bgm)
            {
                MonoSingleton<SoundManager>.GetInstance().PlayBGM("Audio/音效/背景音效/bgm1");
            }
            else
            {
                MonoSingleton<SoundManager>.GetInstance().StopBGM();
            }
        }

        /// <summary>
        /// 暂停训练
        /// </summary>
        public virtual void PauseTrain()
        {
            // Only the base timers are paused here; subclass overrides pause their own timers and
            // targets.
            IsPause = true;
            if(m_TaskTimer != null)
            {
                m_TaskTimer.pause = true;
            }
            if(m_BestHitTimer != null)
            {
                m_BestHitTimer.pause = true;
            }

            TriggerTrainEvent(TrainEventType.OnPauseTrain);
        }

        /// <summary>
        /// 继续训练
        /// </summary>
        public virtual void ContinueTrain()
        {
            IsPause = false;
            if (m_TaskTimer != null)
            {
                m_TaskTimer.pause = false;
            }
            if(m_BestHitTimer != null)
            {
                m_BestHitTimer.pause = false;
            }

            TriggerTrainEvent(TrainEventType.OnContinueTrain);

        }

        /// <summary>
        /// 完成训练
        /// </summary>
        public virtual void CompleteTrain()
        {
            // Results are computed before ResetTrain, which in subclasses zeroes the counters the
            // results are built from.
            CalculateTrainResult();
            IsRunning = false;
            IsComplete = true;
            // In Time mode this method is the timer's own callback.
            m_TaskTimer = null;

            ResetTrain();

            TriggerTrainEvent(TrainEventType.OnCompleteTrain);

            MonoSingleton<SoundManager>.GetInstance().StopBGM();
        }


        /// <summary>
        /// 退出训练
        /// </summary>
        public virtual void ExitTrain()
        {
            IsRunning = false;
            IsComplete = false;
            TimerSystem.GetInstance().RemoveTimeTask(m_TaskTimer);
            m_TaskTimer = null;

            ResetTrain();
            // Unlike CompleteTrain, exiting skips CalculateTrainResult and clears the metrics, so
            // GetTrainResultData afterwards returns reset values.
            m_TrainResult.ResetMetricsDataValue();

            TriggerTrainEvent(TrainEventType.OnExitTrain);

            MonoSingleton<SoundManager>.GetInstance().StopBGM();
        }
        #endregion


        /// <summary>
        /// 设置 “靶标” 交互事件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="action"></param>

        protected void SetShotTargetInteractiveEvent(ShotTargetInteractiveType type, Action<BaseShotTarget> action)
        {
            if (m_InteractiveEvents.TryGetValue(type, out Action<BaseShotTarget> handle))
            {
                // Replaces any earlier handler for the same type.
                m_InteractiveEvents[type] = action;
                return;
            }
            m_InteractiveEvents.Add(type, action);
        }

        /// <summary>
        /// 触发 “靶标” 交互事件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="target"></param>

        protected void TriggerShotTargetInteractiveEvent(ShotTargetInteractiveType type, BaseShotTarget target)
        {
            if (m_InteractiveEvents.TryGetValue(type, out Action<BaseShotTarget> handle) && handle != null)
                handle(target);
        }

        /// <summary>
        /// 当“靶标”进入可射击区域时
        /// </summary>
        /// <param name="target">靶心</param>
        public void OnEnteredTarget(BaseShotTarget target)
        {
            // Only IsRunning is checked here, so entering still runs while paused, unlike the
            // other target callbacks.
            if (!IsRunning) return;

            //执行target逻辑
            if (target != null)
            {
                target.OnEnter();
            }
            //执行训练交互事件
            TriggerShotTargetInteractiveEvent(ShotTargetInteractiveType.OnEnter, target);
        }

        /// <summary>
        /// 当“靶标”中心悬停时
        /// </summary>
        /// <param name="target">靶心</param>
        public void OnHoveringTarget(BaseShotTarget target)
        {
            if (!IsRunning || IsPause) return;

            //执行target逻辑
            if (target != null)
            {
                target.OnHovering();
            }
            //执行训练交互事件
            TriggerShotTargetInteractiveEvent(ShotTargetInteractiveType.OnHovering, target);
        }

        /// <summary>
        /// 当“靶标”被射击时   => 射击辅助的按键
        /// </summary>
        /// <param name="target">靶心</param>
        public void OnShottedTarget(BaseShotTarget target, Vector2 ShotScreenPos)
        {
            // Checks run in order: empty magazine first, then unchambered. A blocked shot returns
            // before it uses a bullet or reaches the handler, so it counts as neither a hit nor a
            // miss.
            if (!IsRunning || IsPause) return;

            //如果需要消耗子弹时, 检测弹匣内剩余子弹数
            if (TrainInfo.m_TrainFirearmConfig.isNeedConsumeBullet && MagazineBulletNums <= 0)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Audio/音效/手枪格洛克没子弹", false);          //播放 “没子弹” 的音效
                EventCenter.GetInstance().RunEvent("OnShootWitchEmptyBullets");                      //触发射击时        “没子弹” 事件（UI动画效果）
                return;
            }

            //如果需要上膛才能射击, 检测枪膛内是否已经上膛
            if (FirearmData.needChambered && !IsChambered)
            {
                EventCenter.GetInstance().RunEvent("OnShootWitchChamberEmpty");                      //事件（UI动画效果）触发射击时“未上膛”
                return;
            }

            //如果需要消耗子弹时, 检测弹匣内剩余子弹数
            if (TrainInfo.m_TrainFirearmConfig.isNeedConsumeBullet)             
            {
                // Decrementing to 0 clears the chamber through OnBulletNumsChanged, and it stays
                // unchambered until IsChambered is set again.
                MagazineBulletNums--;
            }

            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Audio/音效/手枪格洛克射击1", false);       //对应于训练格洛克手枪  => 另外的手枪射击的效果和音效需要自己加

            // For a shot at nothing the OnClick handler receives null, which subclasses count as a
            // miss.
            if (target != null)
            {
                target.OnClick();
            }
            else
            {
                //实例化射击没有中靶的效果
                GameObject effectGo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UnityTechnologies/EffectExamples/WeaponEffects/Prefabs/BulletImpactStoneEffect"));
                // With z set to 5, ScreenToWorldPoint places the impact effect 5 units in front of
                // the main camera, under the shot's screen position.
                effectGo.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(ShotScreenPos.x, ShotScreenPos.y, 5));
            }
            //执行训练交互事件
            TriggerShotTargetInteractiveEvent(ShotTargetInteractiveType.OnClick, target);
        }

        /// <summary>
        /// 当“靶标”退出射击区域时
        /// </summary>
        /// <param name="target">靶心</param>
        public void OnExitedTarget(BaseShotTarget target)
        {
            if (!IsRunning || IsPause) return;

            if (target != null)
            {
                target.OnExit();
            }
            //执行训练交互事件
            TriggerShotTargetInteractiveEvent(ShotTargetInteractiveType.OnExit, target);
        }

        public void OnNotEnteringTarget(BaseShotTarget target)
        {
            if (!IsRunning || IsPause)
                return;

            // The target argument is ignored, so the handler always receives null.
            TriggerShotTargetInteractiveEvent(ShotTargetInteractiveType.OnNotEntering, null);
        }

        #region 获取、触发回调
        private void TriggerTrainEvent(TrainEventType type)
        {
            if (m_TrainCallBack != null)
            {
                m_TrainCallBack.TriggerTrainEvent(type, this);
            }
        }
        #endregion

        #region Magazine
        /// <summary>
        /// 分离弹匣
        /// </summary>
        public virtual void SeparationMagazine()
        {
            //记录下训练时间计时器所指的时间
            separationMagazineTime = m_TaskTimer.remainingTime;
            // Stores the countdown value at separation so ReloadMagazine can compute the swap
            // time. m_TaskTimer must exist, so this only works after StartTrain.
            MagazineStateEventData eventData = new MagazineStateEventData()
            {
                state = MagazineState.Separation,
            };
            EventCenter.GetInstance().RunEvent("OnMagazineStateChanged", eventData);

        }

        /// <summary>
        /// 装弹匣
        /// </summary>
        public virtual void ReloadMagazine()
        {
            //如果需要消耗子弹时, 恢复弹匣内子弹量
            if (TrainInfo.m_TrainFirearmConfig.isNeedConsumeBullet)   
            {
                // A refill happens only with unlimitedMagazine and a count below capacity. The
                // comparison always uses FirearmData.magazineCapacity, whichever capacity the
                // refill writes.
                if (MagazineBulletNums < FirearmData.magazineCapacity && TrainInfo.m_TrainFirearmConfig.unlimitedMagazine)      //弹匣容量不足时，无限取用  => unlimitedMagazine
                {
                    if (TrainInfo.m_TrainFirearmConfig.DontApplyFirearmConfig)         //在scriptableObject完成配置（）
                    {
                        MagazineBulletNums = TrainInfo.m_TrainFirearmConfig.magazineCapacity;          //训练配置的数据(训练配置配置表)
                    }
                    else
                    {
                        MagazineBulletNums = FirearmData.magazineCapacity;                    //枪支配置的数据（枪支配置表）
                    }
                }
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Audio/音效/装卸弹匣", false);
            }
            // Example of reloadedTime: separating at 42.0 s remaining and reloading at 39.5 s
            // gives 2.5 s. This relies on SeparationMagazine having run first.
            MagazineStateEventData eventData = new MagazineStateEventData()
            {
                state = MagazineState.ReLoad,
                //换弹匣时间： 分离弹匣时的剩余时间 - 当前剩余时间
                reloadedTime = separationMagazineTime - m_TaskTimer.remainingTime,
            };
            EventCenter.GetInstance().RunEvent("OnMagazineStateChanged", eventData);
        }
        #endregion

        #region OnEventHandle
        /// <summary>
        /// 弹匣内剩余子弹数发生变化时
        /// </summary>
        private void OnBulletNumsChanged()
        {
            // Only reaching exactly 0 unchambers the weapon.
            if (MagazineBulletNums == 0)
            {
                IsChambered = false;
            }
            BulletNumsEventData eventData = new BulletNumsEventData()
            {
                magazineBulletNums = MagazineBulletNums,
                magazineCapacity = TrainInfo.m_TrainFirearmConfig.DontApplyFirearmConfig ? TrainInfo.m_TrainFirearmConfig.magazineCapacity : FirearmData.magazineCapacity
            };
            EventCenter.GetInstance().RunEvent("OnBulletNumsChanged", eventData);
        }

        /// <summary>
        /// 枪膛是否已上膛状态发生变化时
        /// </summary>
        private void OnChamberStateUpdated()
        {
            ChamberStateEventData eventData = new ChamberStateEventData()
            {
                IsChambered = IsChambered,
            };
            EventCenter.GetInstance().RunEvent("OnChamberStateUpdated", eventData);

            if (IsChambered)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Audio/音效/上膛", false);
            }
        }
        #endregion

        #region 训练结果measureResult
        /// <summary>
        /// 获取训练结果数据
        /// </summary>
        public TrainResultData GetTrainResultData()
        {
            return m_TrainResult;
        }


        /// <summary>
        /// Clamps the running score at 0 before publishing it as the Score metric; for example, 5
        /// plus a penalty of -8 stores 0.
        /// </summary>
        protected void IncreaseScore(int value)
        {
            Score += value;
            if (Score < 0) Score = 0;
            SetResultMetricsDataValue(MetricsType.Score, Score);
        }

        /// <summary>
        /// 设置训练结果数据信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        public void SetResultMetricsDataValue(MetricsType type, double value)
        {
            // An update event is raised only when SetMetricsDataValue returns true. Listener
            // exceptions are logged, so scoring continues.
            if (m_TrainResult.SetMetricsDataValue(type, value))
            {
                TrainResultEventData eventData = new TrainResultEventData()
                {
                    type = type,
                    value = value,
                };

                try
                {
                    EventCenter.GetInstance().RunEvent("OnTrainResultMetricsDataUpdated", eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        #endregion


        #region 击杀得分（最佳连击需要的功能）
        protected void StartBestHitTimer()
        {
            TimerSystem.GetInstance().RemoveTimeTask(m_BestHitTimer);
            m_IsBestHit = true;
            // A repeat call removes the pending timer first, so the 0.8 s window restarts from the
            // latest call.
            m_BestHitTimer = TimerSystem.GetInstance().AddTimeTask(() => { m_IsBestHit = false; }, 0.8f, 1);
        }
        #endregion

        #region VirtualMethods
        /// <summary>
        /// Called from PrepareTrain, CompleteTrain and ExitTrain to clear subclass targets and
        /// counters.
        /// </summary>
        protected abstract void ResetTrain();

        /// <summary>
        /// Called by CompleteTrain before ResetTrain, so the subclass counters are still intact
        /// when the final metrics are written.
        /// </summary>
        public abstract void CalculateTrainResult();
        #endregion
    }
}
