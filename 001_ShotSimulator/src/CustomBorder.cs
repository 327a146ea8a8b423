/*
 * Draws a solid-colour frame around this UI element's rect instead of filling it. OnPopulateMesh
 * rebuilds the mesh as four border quads lying outside the rect, and GetQuad turns each set of
 * four corners into vertices coloured with borderColor. The rect's interior gets no geometry, so
 * anything inside it stays visible through the frame.
 */
using UnityEngine;
using UnityEngine.UI;

// 用于美化用的，在原本的sprite上面加一个外边框
    [RequireComponent(typeof(CanvasRenderer))]
    public class CustomBorder : MaskableGraphic
    {
        /// <summary>
        /// Width of the frame in the rect's local units, added outward on every side, so the
        /// frame's outer size is the rect plus twice this value in each direction.
        /// </summary>
        public float borderThickness = 5f;
        public Color borderColor = Color.black;
        protected override void Start()
        {
            base.Start();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Clears vertices from any previous pass so the four quads are not appended to stale
            // geometry.
            vh.Clear();

            Rect r = rectTransform.rect;

            var xMin = r.x;
            var xMax = r.xMax;
            var yMin = r.y;
            var yMax = r.yMax;

            Vector2 bottomLeft = new Vector2(xMin, yMin);
            Vector2 topRight = new Vector2(xMax, yMax);

            // The four outer corners are pushed outward by borderThickness from the rect edges; vertex
            // colours are set to borderColor in GetQuad.
            Vector2 topLeft = new Vector2(xMin - borderThickness, yMax + borderThickness);
            Vector2 topRight2 = new Vector2(xMax + borderThickness, yMax + borderThickness);
            Vector2 bottomRight = new Vector2(xMax + borderThickness, yMin - borderThickness);
            Vector2 bottomLeft2 = new Vector2(xMin - borderThickness, yMin - borderThickness);

            // The bottom and top strips span the full outer width, corners included, while the
            // left and right strips run only between yMin and yMax, so the four quads meet without
            // overlapping. Example: a 100x50 rect centred at the origin with thickness 5 gives a
            // bottom strip from (-55,-30) to (55,-25).
            vh.AddUIVertexQuad(GetQuad(bottomLeft2, new Vector2(xMin - borderThickness, yMin), new Vector2(xMax + borderThickness, yMin), bottomRight));
            vh.AddUIVertexQuad(GetQuad(new Vector2(xMin - borderThickness, yMax), topLeft, topRight2, new Vector2(xMax + borderThickness, yMax)));
            vh.AddUIVertexQuad(GetQuad(new Vector2(xMin - borderThickness, yMin), new Vector2(xMin - borderThickness, yMax), new Vector2(xMin, yMax), bottomLeft));
            vh.AddUIVertexQuad(GetQuad(new Vector2(xMax, yMin), topRight, new Vector2(xMax + borderThickness, yMax), new Vector2(xMax + borderThickness, yMin)));
        }

        // This method returns a quad (as a set of UIVertex objects) given four points
        private UIVertex[] GetQuad(Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4)
        {
            // Vertices keep the order v1..v4; every caller lists corners clockwise from
            // bottom-left, so AddUIVertexQuad builds consistent triangles. Only position and
            // colour are set.
            UIVertex[] quad = new UIVertex[4];
            quad[0] = new UIVertex();
            quad[0].position = v1;
            quad[1] = new UIVertex();
            quad[1].position = v2;
            quad[2] = new UIVertex();
            quad[2].position = v3;
            quad[3] = new UIVertex();
            quad[3].position = v4;
            for (int i = 0; i < 4; i++)
                quad[i].color = borderColor;

            return quad;
        }
    }
