/*
 * Drives a shader-drawn slider puzzle on its Image, and each frame it pushes the rect size, gap
 * styling and both gap positions into the material. Callers run `InitRandomPosition` first, then
 * feed slider fractions to `SetCurrentPositionByPercent`, then ask `IsFit`. After init only x of
 * the current position changes, so the fit test compares x alone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelnoVel.UI
{
    [ExecuteAlways]
    [RequireComponent(typeof(Image))]
    public class ValidateJigsaw : MonoBehaviour
    {
        private const string _SHADER_NAME = "JC/UI/ValidateJigsaw";

        public Color gapColor = Color.black;
        public Color gapBorderColor = Color.white;
        public float gapBorderWidth = 0.5f;
        public float gapSize = 20;
        public Vector2 originalPosition = new Vector2(40, 40);
        public Vector2 currentPosition = new Vector2(10, 40);

        private RectTransform _rectTransform;
        private Image _image;

        void Update()
        {
            if (!_rectTransform)
                _rectTransform = GetComponent<RectTransform>();
            if (!_image)
                _image = GetComponent<Image>();
            // Any missing material, or one using a different shader, is replaced, so the property
            // writes below always target this shader's parameters; `ExecuteAlways` makes this run
            // in the editor too.
            if (_image.material == null || _image.material.shader.name != _SHADER_NAME)
            {
                _image.material = new Material(Shader.Find(_SHADER_NAME));
            }
            var m = _image.material;
            if (!m)
                return;
            m.SetFloat("_NodeWidth", _rectTransform.rect.width);
            m.SetFloat("_NodeHeight", _rectTransform.rect.height);

            m.SetColor("_GapColor", gapColor);
            m.SetColor("_GapBorderColor", gapBorderColor);
            m.SetFloat("_GapBorderWidth", gapBorderWidth);
            m.SetFloat("_GapSize", gapSize);
            m.SetVector("_OriginalPosition", originalPosition);
            m.SetVector("_CurrentPosition", currentPosition);
        }

        /// <summary>
        /// 通过百分比手动设置当前滑块的位置（非自动生成目标位置）
        /// </summary>
        /// <param name="value">设定的滑块位置百分比</param>
        public void SetCurrentPositionByPercent(float value)
        {
            // The travel is the width minus one gap, so 0 puts the piece at x = 0; e.g. with width
            // 300, gap 20 and value 0.5, x becomes 140.
            currentPosition.x = (_rectTransform.rect.width - gapSize) * value;
        }

        /// <summary>
        /// 仅自动随机生成目标位置，相应的当前滑块的位置也需要手动设置
        /// </summary>
        public void InitRandomPosition()
        {
            if (!_rectTransform)
                _rectTransform = GetComponent<RectTransform>();
            // The target x is kept between 20% and 90% of the width, inset by one gap on each
            // side, and the target y between 10% and 90% of the height less one gap; e.g. with
            // width 300 and gap 20, x falls in 80..250.
            var minX = _rectTransform.rect.width * 0.2f + gapSize;
            var maxX = _rectTransform.rect.width * 0.9f - gapSize;
            var minY = _rectTransform.rect.height * 0.1f;
            var maxY = _rectTransform.rect.height * 0.9f - gapSize;
            originalPosition.x = minX + (maxX - minX) * Random.value;
            originalPosition.y = minY + (maxY - minY) * Random.value;
            currentPosition.x = 0f;
            currentPosition.y = originalPosition.y;
        }

        /// <summary>
        /// 验证目标位置与当前位置是否匹配
        /// </summary>
        public bool IsFit()
        {
            if (!_rectTransform)
                _rectTransform = GetComponent<RectTransform>();
            // The x distance is measured as a fraction of the same travel used by
            // `SetCurrentPositionByPercent` and must be under 1.25%; with a travel of 280 that
            // means under 3.5 units.
            return Mathf.Abs(currentPosition.x - originalPosition.x) / (_rectTransform.rect.width - gapSize) < 1.25f / 100;
        }
    }
}
