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
            return DOTween.To(target, () => target.color.a, v =>
            {
                Color p = target.color;
                p.a = v;
                target.color = p;
            }, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.anchoredPosition.x, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = v;
                target.anchoredPosition = p;
            }, endValue, duration);
        }
    }
}
