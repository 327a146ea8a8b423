using UnityEngine;

/// <summary>
/// The bow camera of scenes Game and GameChallenge: the first player's camera, with its crosshair
/// the global CrossHair.
/// </summary>
public class BowCamera : BowCameraDoublePlayer
{
    public static BowCamera ins;

    /// <summary>
    /// Aiming by touch: shots keep the last arrow speed, and the other games take taps as shots.
    /// </summary>
    public static new bool isTouchMode;

    protected override void Awake()
    {
        ins = this;
        base.Awake();
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    protected override AimCrossHair CrossHairOfPlayer()
    {
        return CrossHair.ins;
    }
}
