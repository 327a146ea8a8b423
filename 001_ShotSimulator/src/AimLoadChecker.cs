using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player when an aim is beyond the arrow's reach: its tip fades in, stays two
/// seconds and fades out.
/// </summary>
public class AimLoadChecker : MonoBehaviour
{
    public static AimLoadChecker ins;

    public Text outTip;

    Sequence seq;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    public void ShowOutTip()
    {
        // A tip still showing is finished first, so quick shots do not stack fades.
        if (seq != null && !seq.IsComplete())
        {
            seq.Complete();
        }
        seq = DOTween.Sequence();
        seq.Append(outTip.DOFade(1, 0.5f));
        seq.AppendInterval(2);
        seq.Append(outTip.DOFade(0, 0.5f));
    }
}
