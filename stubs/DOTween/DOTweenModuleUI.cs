// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI, Demigiant): DOFade on a uGUI Graphic (Image,
// Text...) tweens the colour's alpha, DOAnchorPosX a RectTransform's anchored x.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                float start = target.color.a;
                return t =>
                {
                    Color c = target.color;
                    c.a = start + (endValue - start) * t;
                    target.color = c;
                };
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                float start = target.anchoredPosition.x;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = start + (endValue - start) * t;
                    target.anchoredPosition = p;
                };
            });
        }
    }
}
