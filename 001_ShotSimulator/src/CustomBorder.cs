using UnityEngine;
using UnityEngine.UI;

// 用于美化用的，在原本的sprite上面加一个外边框
    [RequireComponent(typeof(CanvasRenderer))]
    public class CustomBorder : MaskableGraphic
    {
        public float borderThickness = 5f;
        public Color borderColor = Color.black;
        protected override void Start()
        {
            base.Start();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            Rect r = rectTransform.rect;

            var xMin = r.x;
            var xMax = r.xMax;
            var yMin = r.y;
            var yMax = r.yMax;

            Vector2 bottomLeft = new Vector2(xMin, yMin);
            Vector2 topRight = new Vector2(xMax, yMax);

            // The four corners are pushed outward by borderThickness from the rect edges; vertex
            // colours are left default, so borderColor is never applied here.
            Vector2 topLeft = new Vector2(bottomLeft.x, bottomLeft.y - borderThickness);
            Vector2 topRight2 = new Vector2(bottomLeft.x, topRight.y + borderThickness);
            Vector2 bottomRight = new Vector2(topRight.x + borderThickness, topRight.y);
            Vector2 bottomLeft2 = new Vector2(topRight.x - borderThickness, bottomLeft.y);

            // Vertex order matters: AddUIVertexQuad builds two triangles from consecutive corners,
            // so the points must go around the quad.
            vh.AddUIVertexQuad(GetQuad(topLeft, topRight2, bottomRight, bottomLeft2));
        }

        // This method returns a quad (as a set of UIVertex objects) given four points
        private UIVertex[] GetQuad(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
        {
            UIVertex[] quad = new UIVertex[4];
            quad[0] = new UIVertex();
            quad[0].position = v1;
            quad[1] = new UIVertex();
            quad[1].position = v2;
            quad[2] = new UIVertex();
            quad[2].position = v3;
            quad[3] = new UIVertex();
            quad[3].position = v4;

            return quad;
        }
    }
