using UnityEngine;
using zaldarel.Geometry2D.Float;
using OrdinalQuadrilateral = zaldarel.Geometry2D.Float.CALRAREXQuadrilateral;

namespace o0InfraredLocate.CALRAREX
{
    public partial class ScreenMap
    {
        /// <summary>
        /// Sets up the mapping for the current quad: the screen becomes the rect 0..UVSize, whose
        /// shape follows ViewAspectRatioSetting and the game view's aspect ratio, and the camera
        /// quad maps onto it by a perspective transform. Without a quad the map is inactive.
        /// </summary>
        private void CalculateScreenSize()
        {
            Active = __quadInCamera != null;
            if (!Active)
            {
                return;
            }
            CameraHandler?.ScreenMaps.Add(this);
            float aspect = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
            UVSize = ViewAspectRatioSetting switch
            {
                AspectRatioSetting.FixedHeight => new Vector2(aspect, 1),
                AspectRatioSetting.FixedWidth => new Vector2(1, 1 / aspect),
                _ => new Vector2(1, 1),
            };
            QuadRect = new Rect(Vector2.zero, UVSize);
            CoordinationTransformer = new CALRAREXPerspectiveTransform(__quadInCamera.Quad, new OrdinalQuadrilateral(
                new Vector(0, 0), new Vector(UVSize.x, 0), new Vector(0, UVSize.y), new Vector(UVSize.x, UVSize.y)));
        }

        /// <summary>
        /// Moves the quad to a camera of another size; true when it changed.
        /// </summary>
        public bool RefreshCameraSize(Vector sizeNew)
        {
            if (__quadInCamera == null || !__quadInCamera.Resize(sizeNew))
            {
                return false;
            }
            CalculateScreenSize();
            return true;
        }
    }
}
