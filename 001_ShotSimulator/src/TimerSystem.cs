/*
 * Runs callbacks after a delay, either once, a set number of times, or until removed, and ticks
 * every task from one singleton's Update. AddTimeTask returns the TimeTask so callers can pause
 * it, change its fields, or pass it to RemoveTimeTask. On each frame, a task whose remaining time
 * has reached zero fires its callback. Exceptions from the callback are logged rather than
 * stopping the loop. The task is then either dropped or rearmed with its delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TimerTask = TimeTask;

public class TimerSystem : MonoSingleton<TimerSystem>
{
    List<TimerTask> m_TimerTaskList = new List<TimerTask>();

    private void Update()
    {
        for (int i = 0; i < m_TimerTaskList.Count; i++)
        {
            TimerTask timer = m_TimerTaskList[i];
            // Time is checked before it is decremented, so a task fires on the first Update after
            // its remaining time reaches zero. A delay of 0 fires on the next Update.
            if (timer.remainingTime <= 0)
            {
                if (timer.callBack != null)
                {
                    try
                    {
                        timer.callBack();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                }
                // count 1 means this was the last run, so the task is removed and i is stepped
                // back so the next task is not skipped. count 3 fires at counts 3, 2 and 1, which
                // is three runs. count 0 never changes, so the task repeats until it is removed,
                // and negative counts keep falling and never reach 1.
                if (timer.count == 1)
                {
                    m_TimerTaskList.RemoveAt(i);
                    i--;
                }
                else
                {
                    if (timer.count != 0)
                    {
                        timer.count--;
                    }

                    timer.remainingTime = timer.delay;
                }
            }

            // A paused task keeps its remaining time but is still checked, so a paused task that
            // is already at zero still fires and is rearmed.
            if (!timer.pause) timer.remainingTime -= Time.deltaTime;
        }
    }

    public TimerTask AddTimeTask(Action callback, float delay, int count = 1)
    {
        var timerTask = new TimerTask(callback, delay, count);
        m_TimerTaskList.Add(timerTask);
        return timerTask;
    }

    public bool RemoveTimeTask(TimerTask task)
    {
        // Both Contains and Remove match by reference, so only the exact object returned by
        // AddTimeTask is found.
        if (task != null && m_TimerTaskList.Contains(task))
        {
            m_TimerTaskList.Remove(task);
            return true;
        }
        return false;
    }
}

public class TimeTask
{
    public Action callBack;
    public float remainingTime;
    public float count;
    public float delay;
    public bool pause;

    public TimeTask(Action callBack, float delay, float count)
    {
        this.callBack = callBack;
        this.remainingTime = delay;
        this.count = count;
        this.delay = delay;
        this.pause = false;
    }
}
