/*
 * A clickable on/off toggle that tints its Image with the on or off color and slides the child
 * knob `point` to the right end when on and the left end when off. A click proposes the flipped
 * state to `onClick`, and the state changes only when there is no callback or the callback returns
 * true. Every state change goes through the `isSwitchOn` setter, which redraws at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelnoVel.UI
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectBorder))]
    public class TwoPoleSwitch : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private bool _isSwitchOn = true;
        public bool isSwitchOn
        {
            get => _isSwitchOn;
            set
            {
                _isSwitchOn = value;
                UpdateStatus();
            }
        }

        public RectTransform point;
        public Color colorSwitchOn = new Color(99.0f / 255, 221.0f / 255, 251.0f / 255);
        public Color colorSwitchOff = new Color(142.0f / 255, 142.0f / 255, 142.0f / 255);
        public Func<bool, bool> onClick;

        public RectTransform rectTransform => transform as RectTransform;

        private Image _image;

        void Start()
        {
            UpdateStatus();
        }

        void Update()
        {

        }

        void UpdateStatus()
        {
            // The Image is fetched lazily because external code can call the setter before `Start`
            // has run.
            if (!_image)
                _image = GetComponent<Image>();
            _image.color = isSwitchOn ? colorSwitchOn : colorSwitchOff;
            // The knob's vertical margin is reused as the horizontal inset; e.g. an 80x40 switch
            // with a 32x32 knob gives a margin of 4 and an offset of 80/2 - 4 - 16 = 20, so x =
            // +20 when on and -20 when off.
            var borderWidth = (rectTransform.rect.height - point.rect.height) / 2;
            var offset = (isSwitchOn ? Vector2.right : Vector2.left) * (rectTransform.rect.width / 2 - borderWidth - point.rect.width / 2);
            point.localPosition = offset;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var status = !isSwitchOn;
            var result = true;
            if (onClick != null)
            {
                result = onClick(status);
            }
            if (result)
            {
                isSwitchOn = status;
            }
        }
    }
}
