using UnityEngine;

namespace VelnoVel
{
    public static class RectTransformUtils
    {
        /// <summary>
        /// World position of the point at the given normalised place in the rect; (0.5, 0.5) is
        /// its centre, (0, 0) its lower left corner.
        /// </summary>
        public static Vector3 GetPositionByPivot(RectTransform rectTransform, Vector2 pivot)
        {
            Rect rect = rectTransform.rect;
            Vector2 local = rect.min + Vector2.Scale(rect.size, pivot);
            return rectTransform.TransformPoint(local);
        }

        /// <summary>
        /// A length in canvas units, as the screen length it covers.
        /// </summary>
        public static Vector3 CanvasV3ToScreenV3(Vector3 v, RectTransform rectTransform)
        {
            return v * GetScaleFactor(rectTransform);
        }

        /// <summary>
        /// A screen length, in the canvas units that cover it.
        /// </summary>
        public static Vector3 ScreenV3ToCanvasV3(Vector3 v, RectTransform rectTransform)
        {
            return v / GetScaleFactor(rectTransform);
        }

        public static void SetRectTransformSize(RectTransform rectTransform, Vector2 size)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        /// <summary>
        /// Stretches the rect over its whole parent.
        /// </summary>
        public static void MakeRectTransformFullScreen(RectTransform rectTransform)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }

        private static float GetScaleFactor(RectTransform rectTransform)
        {
            Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
            return canvas ? canvas.rootCanvas.scaleFactor : 1f;
        }
    }
}
