/*
 * Runs the callback after delayTime seconds of unscaled time, so it still fires during a pause.
 */
using DG.Tweening;

public class DoTweenUtil
{
    public static void CallDelay(float delayTime, TweenCallback callback)
    {
        Sequence s = DOTween.Sequence();
        s.PrependInterval(delayTime).AppendCallback(callback);
        s.SetUpdate(true);
    }
}
