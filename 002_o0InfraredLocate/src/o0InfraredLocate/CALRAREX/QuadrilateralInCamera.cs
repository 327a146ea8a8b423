using System.Collections.Generic;
using zaldarel.Geometry2D.Float;
using OrdinalQuadrilateral = zaldarel.Geometry2D.Float.CALRAREXQuadrilateral;

namespace o0InfraredLocate.CALRAREX
{
    /// <summary>
    /// The screen as the camera sees it: four corners in camera pixels, in the order left-bottom,
    /// right-bottom, left-top, right-top, with the camera size they were taken at.
    /// </summary>
    public class QuadrilateralInCamera
    {
        public OrdinalQuadrilateral Quad { get; private set; }
        public Vector CameraSize { get; private set; }

        public QuadrilateralInCamera(Vector leftBottom, Vector rightBottom, Vector leftTop, Vector rightTop, Vector cameraSize)
        {
            Quad = new OrdinalQuadrilateral(leftBottom, rightBottom, leftTop, rightTop);
            CameraSize = cameraSize;
        }

        /// <summary>
        /// The corners divided by the camera size (0..1), in the same order.
        /// </summary>
        public List<UnityEngine.Vector2> GetUnityVertexNormalizedList()
        {
            var list = new List<UnityEngine.Vector2>();
            foreach (var v in Quad)
            {
                list.Add(new UnityEngine.Vector2(v.x / CameraSize.x, v.y / CameraSize.y));
            }
            return list;
        }

        /// <summary>
        /// Moves the corners to a new camera size, keeping their place in the frame; false when the
        /// size is the same.
        /// </summary>
        public bool Resize(Vector cameraSize)
        {
            if (cameraSize == CameraSize)
            {
                return false;
            }
            for (int i = 0; i < Quad.Count; i++)
            {
                Quad[i] = new Vector(Quad[i].x / CameraSize.x * cameraSize.x, Quad[i].y / CameraSize.y * cameraSize.y);
            }
            CameraSize = cameraSize;
            return true;
        }

        public override string ToString() => $"{Quad} in {CameraSize}";
    }
}
