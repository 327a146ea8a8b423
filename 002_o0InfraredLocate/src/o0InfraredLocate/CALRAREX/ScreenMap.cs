/*
 * Maps points between camera-image coordinates and screen coordinates. While Active is false, the
 * methods pass values through unchanged or normalize by the camera size from CameraHandler. Once
 * Active is true, TransformToScreen and TransformToCamera go through CoordinationTransformer, and
 * UVSize bounds the screen area. Assigning QuadInCamera calls CalculateScreenSize.
 */
using o0InfraredLocate.CALRAREX;
using UnityEngine;
using AspectRatioSetting =o0InfraredLocate.CALRAREX.AspectRatioSetting;

namespace o0InfraredLocate.CALRAREX
{
    public partial class ScreenMap
    {
        public static AspectRatioSetting ViewAspectRatioSetting = AspectRatioSetting.FixedHeight;
        public Rect QuadRect { get; private set; }
        public Vector2 UVSize { get; private set; }
        public bool Active = false;
        private QuadrilateralInCamera __quadInCamera;
        private CALRAREXPerspectiveTransform CoordinationTransformer;
        public QuadrilateralInCamera QuadInCamera
        {
            get => __quadInCamera;
            set
            {
                __quadInCamera = value;
                // Every assignment, including one of the same value, triggers the recalculation.
                CalculateScreenSize();
            }
        }
        private o0InfraredCameraHandler CameraHandler;
        public bool RefreshCameraSize(Vector2 sizeNew) => RefreshCameraSize(sizeNew.o0Vector());


        public ScreenMap(o0InfraredCameraHandler cameraHandler)
        {
            CameraHandler = cameraHandler;
        }

        /// <summary>
        /// While inactive, every point counts as inside. The bounds are exclusive, so a point with
        /// x or y exactly 0 or equal to UVSize counts as outside.
        /// </summary>
        public bool UVInScreen(Vector2 v)
        {
            if(!Active) return true;
            return v.x > 0 && v.x < UVSize.x && v.y > 0 && v.y < UVSize.y;
        }

        public Vector2 UVNormalized(Vector2 location)
        {
            // While inactive, positions are normalized by the camera size. For example, x = 320
            // with a camera width of 640 gives 0.5.
            if(!Active)
                return new Vector2(location.x / CameraHandler.CameraWidth,
                    location.y / CameraHandler.CameraHeight);
            return new Vector2(location.x / UVSize.x, location.y / UVSize.y);
        }

        public Vector2 TransformToScreen(Vector2 vIn)
        {
            // CoordinationTransformer must be assigned before Active is set to true, or this call
            // dereferences null.
            if(!Active) return vIn;
            var v = CoordinationTransformer.Transform(vIn.x, vIn.y);
            return new Vector2(v.x, v.y);
        }

        public Vector2 TransformToCamera(Vector2 vIn)
        {
            if(!Active) return vIn;
            var v = CoordinationTransformer.TransformInverse(vIn.x, vIn.y);
            return new Vector2(v.x, v.y);
        }
    }
}
