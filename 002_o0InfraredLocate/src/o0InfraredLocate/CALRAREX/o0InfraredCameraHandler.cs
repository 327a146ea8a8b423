using System.Collections.Generic;
using UnityEngine;
using zaldarel.Geometry2D.Float;

namespace o0InfraredLocate.CALRAREX
{
    /// <summary>
    /// A component that owns an infrared camera: it reports the size of the frames it hands to the
    /// locating code and keeps the screen maps built on it in step with that size.
    /// </summary>
    public abstract class o0InfraredCameraHandler : MonoBehaviour
    {
        /// <summary>Size in pixels of the frames being located.</summary>
        public abstract Vector CameraSize { get; }
        public int CameraWidth => (int)CameraSize.x;
        public int CameraHeight => (int)CameraSize.y;

        /// <summary>The screen maps on this camera that hold a screen quad (they add themselves).</summary>
        internal readonly HashSet<ScreenMap> ScreenMaps = new HashSet<ScreenMap>();

        /// <summary>
        /// Rescales the screen quad of each map to the current CameraSize; true when one was
        /// located at another size and so has changed.
        /// </summary>
        public bool RefreshCameraSize()
        {
            bool changed = false;
            foreach (var screen in ScreenMaps)
            {
                changed |= screen.RefreshCameraSize(CameraSize);
            }
            return changed;
        }
    }
}
