using UnityEngine;
using zaldarel.Geometry2D.Float;

namespace o0InfraredLocate.CALRAREX
{
    /// <summary>
    /// One infrared spot slot: where the spot is in the camera image (pixels) and on the screen
    /// (0..1 of the located screen), or null when the slot holds no spot.
    /// </summary>
    public class InfraredSpot
    {
        /// <summary>
        /// Tracking distance in camera pixels: a spot found within it of a slot's last place is
        /// taken as the same spot. Set from the camera size by RefreshMinVerifyLength.
        /// </summary>
        public static float MinVerifyLength { get; private set; }

        /// <summary>The share of the camera diagonal used as tracking distance.</summary>
        private const float VerifyLengthRate = 0.15f;

        public static void RefreshMinVerifyLength(Vector cameraSize)
        {
            MinVerifyLength = cameraSize.Length * VerifyLengthRate;
        }

        public Vector2? CameraLocation { get; private set; }
        public Vector2? ScreenUV { get; private set; }

        /// <summary>
        /// Places the spot at a camera pixel. Its screen position comes through the screen map and
        /// is null when the spot lies outside the located screen.
        /// </summary>
        public void Set(Vector2 cameraLocation, ScreenMap screen)
        {
            CameraLocation = cameraLocation;
            var uv = screen.TransformToScreen(cameraLocation);
            ScreenUV = screen.UVInScreen(uv) ? screen.UVNormalized(uv) : (Vector2?)null;
        }

        public void Clear()
        {
            CameraLocation = null;
            ScreenUV = null;
        }
    }
}
