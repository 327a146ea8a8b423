/*
 * Base game mode with empty virtual hooks that subclasses override for hits, next-shot checks,
 * settling and per-frame work. Pausing the clock works like a set of locks: each caller adds an
 * object, and time is paused while any lock remains. Adding the same object twice counts once, and
 * one Resume with it releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GameMode
{
    public GameMgr gameMgr;

    HashSet<object> timeCountingPauseLockers = new HashSet<object>();
    public bool pauseTimeCounting {
        get {
            return timeCountingPauseLockers.Count > 0;
        }
    }

    public void PauseTimeCounting(object o) {
        timeCountingPauseLockers.Add(o);
    }

    public void ResumeTimeCounting(object o) {
        timeCountingPauseLockers.Remove(o);
    }
    public GameMode(GameMgr gameMgr)
    {
        this.gameMgr = gameMgr;
    }

    public virtual void HitTarget(float score)
    {

    }

    public virtual bool DoNextShoot()
    {
		return true;
    }

    public virtual object[] Settle()
    {
        return null;
    }

    public virtual void Start()
    { }

    public virtual void Update()
    {

    }

    public virtual void FrameUpdate()
    {

    }

    public virtual void onBowReady()
    {

    }

    public virtual void onBowShoot()
    {

    }

    /// <summary>
    /// Uses the mode itself as the lock, so one UnbanBowReady undoes any number of BanBowReady
    /// calls. Unbanning also calls readyShoot so the bow is ready again.
    /// </summary>
    public void BanBowReady() {
        PauseTimeCounting(this);
        var b = GameObject.FindObjectOfType<ArmBow>();
        b.banReady = true;
        b.banShoot = true;
    }

    public void UnbanBowReady() {
        ResumeTimeCounting(this);
        var b = GameObject.FindObjectOfType<ArmBow>();
        b.banReady = false;
        b.banShoot = false;
        b.readyShoot();
    }
}
