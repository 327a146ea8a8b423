using System;

/// <summary>
/// The time-limit game's distance picker. The game waits while it is open; a pick sets the
/// target and closes it.
/// </summary>
public class TimeLimitGameDistanceSelectView : DistanceSelectView
{
    public static TimeLimitGameDistanceSelectView ins;

    public Action action_OnClickSelectDistance;

    void Awake()
    {
        ins = this;
        GameMgr.ins.addLockerForGamePause(this);
        SimulateMouseController.ins?.AddOpenLocker(this);
        OnClickSelectDistance = distance =>
        {
            TimeLimitGameMode.distance = (int)distance;
            ((TimeLimitGameMode)GameMgr.ins.gameMode).ConfirmSelectedTargetDistance();
            action_OnClickSelectDistance?.Invoke();
            Destroy(gameObject);
        };
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
        if (GameMgr.ins)
        {
            GameMgr.ins.removeLockerForGamePause(this);
        }
        SimulateMouseController.ins?.RemoveOpenLocker(this);
    }
}
