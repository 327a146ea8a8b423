/*
 * Lets code that is not a MonoBehaviour run every frame: listeners added with AddUpdateListen are
 * invoked from this singleton's Update until they are removed. ResourceManager and ScenesManager
 * also use it as the host for their coroutines.
 */
using UnityEngine;
using UnityEngine.Events;

public class MonoManager : MonoSingleton<MonoManager>
{
    private event UnityAction updateEvent;

    private void Update()
    {
        if (updateEvent != null)
        {
            updateEvent();
        }
    }

    /// <summary>
    /// 外部添加帧更新事件方法
    /// </summary>
    /// <param name="action"></param>
    public void AddUpdateListen(UnityAction action)
    {
        updateEvent += action;
    }

    /// <summary>
    /// 外部去除帧更新事件方法
    /// </summary>
    /// <param name="action"></param>
    public void RemoveUpdateListen(UnityAction action)
    {
        updateEvent -= action;
    }
}
