// Stand-in for DOTween's Ease (DG.Tweening, Demigiant): the easing curves the project uses; OutQuad is
// DOTween's default.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutQuad,
    }

    internal static class EaseCurve
    {
        // Maps the linear progress t (0..1) onto the curve.
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutQuad:
                    return t * (2f - t);
                default:
                    return t;
            }
        }
    }
}
