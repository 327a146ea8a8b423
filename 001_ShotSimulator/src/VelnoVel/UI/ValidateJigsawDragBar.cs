/*
 * A horizontal drag handle kept inside its parent that reports its position as a fraction of its
 * travel. Drags move it by the pointer delta, clamp it between 0 and the parent width less its own
 * width, and call `onDrag`; on release it calls `onEndDrag`. While not dragged, `Update` slides it
 * back to x = 0 and keeps calling `onDrag`, so listeners follow it home. Disabling the component
 * stops that return.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VelnoVel.UI
{
    public class ValidateJigsawDragBar : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        RectTransform _self;
        RectTransform _parent;
        bool _draged;
        float _value;

        float _minX => 0;
        float _maxX => _parent.rect.width - _self.rect.width;

        public UnityAction<float> onDrag;
        public UnityAction<float> onEndDrag;

        private void Awake()
        {
            _self = transform as RectTransform;
            _parent = transform.parent as RectTransform;
        }

        private void Update()
        {
            if (!_draged)
            {
                if (_self.anchoredPosition.x > 0)
                {
                    // The handle returns at 2000 units per second, and an overshoot past zero is
                    // snapped back to zero.
                    _self.anchoredPosition += Vector2.left * 2000f * Time.deltaTime;
                    if (_self.anchoredPosition.x < 0)
                        _self.anchoredPosition = Vector3.zero;
                    UpdateValue();
                    onDrag?.Invoke(_value);
                }
            }
        }

        void UpdateValue()
        {
            // e.g. with a parent 300 wide and a handle 40 wide the travel is 260, so x = 130 gives
            // 0.5.
            _value = _self.anchoredPosition.x / (_maxX - _minX);
        }
        private void MoveSelf(Vector3 v3)
        {
            // Vertical pointer motion is dropped so the handle only slides sideways.
            v3.y = 0;
            _self.Translate(v3, Space.Self);
            if (_self.anchoredPosition.x > _maxX)
            {
                v3.x = _maxX;
                _self.anchoredPosition = v3;
            }
            else if (_self.anchoredPosition.x < 0)
            {
                v3.x = _minX;
                _self.anchoredPosition = v3;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            MoveSelf(eventData.delta);
            UpdateValue();
            onDrag?.Invoke(_value);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _draged = false;
            onEndDrag?.Invoke(_value);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _draged = true;
        }
    }
}
