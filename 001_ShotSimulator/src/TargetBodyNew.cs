using UnityEngine;

/// <summary>
/// A player's target face in the split-screen scenes: TargetBody's rings, scored to that player,
/// with a mark where the player's last arrow struck.
/// </summary>
public class TargetBodyNew : TargetBody
{
    public PointSignLastHitNew pointSignLastHit;

    public void Hit(ArrowNew2 arrow, Vector3 hitPoint, int playerIndex)
    {
        arrow.Hit();
        float score = RingScore(hitPoint);
        arrow.hitType = score > 0 ? ArrowNew2.HitType.TargetInRing : ArrowNew2.HitType.TargetOutRing;
        pointSignLastHit.Show(hitPoint);
        PlayHitSound(score);
        GameController.ins.HitTarget(score, playerIndex);
    }
}
