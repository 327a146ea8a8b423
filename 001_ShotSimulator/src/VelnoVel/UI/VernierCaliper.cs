/*
 * Keeps its Image on a material with the named shader and passes the rect size and the line width,
 * spacing, height and color to it every frame. Because of `ExecuteAlways`, this also happens in
 * the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelnoVel.UI
{
    [ExecuteAlways]
    [RequireComponent(typeof(Image))]
    public class VernierCaliper : MonoBehaviour
    {
        private const string _SHADER_NAME = "JC/UI/VernierCaliper";

        public float lineWidth = 5;
        public float lineSpace = 10;
        public float lineHeight = 50;
        public Color lineColor = Color.black;

        private RectTransform _rectTransform;
        private Image _image;

        void Update()
        {
            if (!_rectTransform)
                _rectTransform = GetComponent<RectTransform>();
            if (!_image)
                _image = GetComponent<Image>();
            // A new material replaces any that is missing or uses a different shader, so the
            // property writes below always reach this shader.
            if (_image.material == null || _image.material.shader.name != _SHADER_NAME)
            {
                _image.material = new Material(Shader.Find(_SHADER_NAME));
            }
            var m = _image.material;
            if (!m)
                return;
            m.SetFloat("_rectWidth", _rectTransform.rect.width);
            m.SetFloat("_rectHeight", _rectTransform.rect.height);
            m.SetFloat("_LineWidth", lineWidth);
            m.SetFloat("_LineSpace", lineSpace);
            m.SetFloat("_LineHeight", lineHeight);
            m.SetColor("_LineColor", lineColor);
        }
    }
}
