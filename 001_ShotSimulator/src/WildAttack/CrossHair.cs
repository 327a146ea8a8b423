/*
 * Moves a UI crosshair each LateUpdate to the screen position of GameMananger's hitPoint,
 * converted from viewport space into canvas units.
 */
using UnityEngine;

namespace WildAttack
{
    public class CrossHair : MonoBehaviour
    {
        public static CrossHair instance;
        // 需要瞄准的对象（由瞄准算法得来）
        public Transform aimTransform;
        // 是否限制准星在屏幕内
        public bool limitAimInScrren;
        public RectTransform _rectTransform;
        private RectTransform _canvasRectTransform;

        private void Awake()
        {
            instance = this;
            _rectTransform = GetComponent<RectTransform>();
            _canvasRectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        }

        public void LateUpdate()
        {
            UpdateCrossHairPosition(Singleton<GameMananger>.GetInstance().hitPoint);
        }

        public void UpdateCrossHairPosition(Vector3 hitPoint)
        {
            Vector2 viewportPoint = Camera.main.WorldToViewportPoint(hitPoint);
            // Centres the viewport point and scales by canvas size: viewport (0.75, 0.5) on a
            // 1920x1080 canvas gives localPosition (480, 0).
            _rectTransform.localPosition = (viewportPoint - Vector2.one * 0.5f) * _canvasRectTransform.rect.size;
        }

        public void ResetCrossHair()
        {
            // Uses half the canvas width and height as anchoredPosition, so where this lands
            // depends on the rect's anchors.
            _rectTransform.anchoredPosition =
                new Vector2(_canvasRectTransform.rect.width / 2, _canvasRectTransform.rect.height / 2);
        }
    }
}
