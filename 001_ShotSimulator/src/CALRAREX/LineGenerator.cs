using UnityEngine;
using UnityEngine.UI;

namespace CALRAREX
{
	/// <summary>
	/// UI outline: a closed line through Points, which are given in -1..1 of this object's rect
	/// ((-1,-1) its left-bottom corner, (1,1) its right-top).
	/// </summary>
	public class LineGenerator : MaskableGraphic
	{
		[SerializeField] private Vector2[] points = new Vector2[0];
		public float lineWidth = 4;

		public Vector2[] Points
		{
			get => points;
			set
			{
				points = value ?? new Vector2[0];
				SetAllDirty();
			}
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			if (points.Length < 2) return;
			var rect = rectTransform.rect;
			for (int i = 0; i < points.Length; i++)
			{
				var a = rect.center + Vector2.Scale(points[i], rect.size / 2);
				var b = rect.center + Vector2.Scale(points[(i + 1) % points.Length], rect.size / 2);
				var n = new Vector2(a.y - b.y, b.x - a.x).normalized * (lineWidth / 2);
				vh.AddUIVertexQuad(new[] { Vertex(a - n), Vertex(a + n), Vertex(b + n), Vertex(b - n) });
			}
		}

		private UIVertex Vertex(Vector2 position)
		{
			var vertex = new UIVertex();
			vertex.position = position;
			vertex.color = color;
			return vertex;
		}
	}
}
