// Stand-in for the Unity engine's Screen (UnityEngine): the window's size and dpi (EngineHost.ScreenWidth/Height/Dpi) and
// display settings held as state.
namespace UnityEngine
{
    /// <summary>
    /// Window size and dpi come from the host; the display settings are only stored and change
    /// nothing, unlike Unity, which applies them.
    /// </summary>
    public static class Screen
    {
        public static int width { get { return EngineHost.ScreenWidth; } }
        public static int height { get { return EngineHost.ScreenHeight; } }
        public static float dpi { get { return EngineHost.ScreenDpi; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
    }
}
