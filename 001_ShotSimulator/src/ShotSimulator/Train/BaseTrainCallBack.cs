/*
 * Keeps one multicast TrainEvent delegate per TrainEventType, so training handles can notify
 * listeners of lifecycle events. Adding and removing combine or strip a handler, then write the
 * resulting delegate back into the dictionary, because delegates are immutable.
 */
using System.Collections.Generic;

namespace ShotSimulator.Train
{
    /// <summary>
    /// 训练回调
    /// </summary>
    public class BaseTrainCallBack
    {
        private Dictionary<TrainEventType, TrainEvent> m_TrainEvents = new Dictionary<TrainEventType, TrainEvent>();

        public void AddTrainCallBack(TrainEventType type, TrainEvent callback)
        {
            if (m_TrainEvents.TryGetValue(type, out TrainEvent callBackFun))
            {
                callBackFun += callback;
                m_TrainEvents[type] = callBackFun;
                return;
            }
            m_TrainEvents.Add(type, callback);
        }

        public void TriggerTrainEvent(TrainEventType type, BaseTrainHandle handle)
        {
            if (m_TrainEvents.TryGetValue(type, out TrainEvent callBackFun) )
            {
                callBackFun?.Invoke(handle);
            }
        }

        public void RemoveTrainCallBack(TrainEventType type, TrainEvent callback)
        {
            if (m_TrainEvents.TryGetValue(type, out TrainEvent callBackFun))
            {
                // Removing the last handler leaves a null entry under the key, and
                // TriggerTrainEvent's null-conditional call copes with that.
                callBackFun -= callback;
                m_TrainEvents[type] = callBackFun;
            }
        }

    }
}
