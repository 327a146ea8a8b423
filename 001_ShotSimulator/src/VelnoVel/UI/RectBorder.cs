/*
 * Drives a UI border shader on the attached Image every frame, in edit mode too. Each Update
 * caches the components, replaces the material when its shader differs, then sends the rect size,
 * radius, width, colour and a corner bitmask to the material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelnoVel.UI
{
	[ExecuteAlways]
	[RequireComponent(typeof(Image))]
	public class RectBorder : MonoBehaviour
	{
		private const string _SHADER_NAME = "JC/UI/RectBorder";
		public float borderRaduis = 20f;
		public RectBorderRadiusSwitch borderRadiusSwitch = new RectBorderRadiusSwitch(true, true, true, true);
		public float borderWidth = 2f;
		public Color borderColor = Color.black;
		private RectTransform _rectTransform;
		private Image _image;

		void Update()
		{
			if (!_rectTransform)
				_rectTransform = GetComponent<RectTransform>();
			if (!_image)
				_image = GetComponent<Image>();
			// A new material is made only on a shader mismatch, so later frames reuse the same
			// instance.
			if (_image.material == null || _image.material.shader.name != _SHADER_NAME)
				_image.material = new Material(Shader.Find(_SHADER_NAME));

			var mat = _image.material;
			if (!mat) return;

			mat.SetFloat("_NodeWidth", _rectTransform.rect.width);
			mat.SetFloat("_NodeHeight", _rectTransform.rect.height);
			mat.SetFloat("_BorderRadius", borderRaduis);
			mat.SetFloat("_BorderWidth", borderWidth);
			mat.SetColor("_BorderColor", borderColor);

			// Each enabled corner adds its own bit; left-top plus right-bottom gives 0b0001 +
			// 0b0100 = 5.
			int radiusSwitch = 0;
			if (borderRadiusSwitch.LeftTop)
				radiusSwitch += 0b0001;
			if (borderRadiusSwitch.RightTop)
				radiusSwitch += 0b0010;
			if (borderRadiusSwitch.RightBottom)
				radiusSwitch += 0b0100;
			if (borderRadiusSwitch.LeftBottom)
				radiusSwitch += 0b1000;
			mat.SetInt("_BorderRadiusSwitch", radiusSwitch);
		}
	}

	[System.Serializable]
	public struct RectBorderRadiusSwitch
	{
		public bool LeftTop;
		public bool RightTop;
		public bool RightBottom;
		public bool LeftBottom;

		/// <summary>
		/// Calling new RectBorderRadiusSwitch() with no arguments yields all corners false, not
		/// these defaults.
		/// </summary>
		public RectBorderRadiusSwitch(bool lt = true, bool rt = true, bool rb = true, bool lb = true)
		{
			LeftTop = lt;
			RightTop = rt;
			RightBottom = rb;
			LeftBottom = lb;
		}
	}
}
