using UnityEngine;

/// <summary>
/// The archery target face of scene Game. A hit scores by its distance from the child CenterPoint
/// against the radius out to the child SidePoint: 10 at the centre down to 0 at the edge, cut to
/// the score precision. The face stands on its parent stand, which the distance moves.
/// </summary>
public class TargetBody : MonoBehaviour
{
    public static TargetBody ins;

    float distance;

    void Awake()
    {
        ins = this;
        distance = transform.parent.localPosition.z / GameMgr.RealSizeToGameSize(1);
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    /// <summary>
    /// The stand is placed that many metres out along its area's forward axis; the shooter
    /// stands at the area's origin.
    /// </summary>
    public void SetDistance(float distance)
    {
        this.distance = distance;
        Vector3 pos = transform.parent.localPosition;
        pos.z = GameMgr.RealSizeToGameSize(distance);
        transform.parent.localPosition = pos;
    }

    public float GetDistance()
    {
        return distance;
    }

    protected float RingScore(Vector3 hitPoint)
    {
        Vector3 center = transform.Find("CenterPoint").position;
        float radius = Vector3.Distance(center, transform.Find("SidePoint").position);
        float score = Mathf.Max(0, 10 * (1 - Vector3.Distance(center, hitPoint) / radius));
        float unit = Mathf.Pow(10, CommonConfig.ringsPrecision);
        return Mathf.FloorToInt(score * unit) / unit;
    }

    /// <summary>
    /// Sounds the hit only for arrows: a gun's report was made at the shot.
    /// </summary>
    protected void PlayHitSound(float score)
    {
        if (GlobalData.MyDeviceMode != DeviceMode.Gun)
        {
            AudioMgr.ins.PlayHit(AudioMgr.GetAudioSource(gameObject));
        }
        AudioMgr.ins.PlayCheer(score > 0);
    }

    public void Hit(Arrow arrow, Vector3 hitPoint)
    {
        arrow.Hit();
        float score = RingScore(hitPoint);
        arrow.hitType = score > 0 ? Arrow.HitType.TargetInRing : Arrow.HitType.TargetOutRing;
        PlayHitSound(score);
        GameMgr.ins.gameMode.HitTarget(score);
    }
}
