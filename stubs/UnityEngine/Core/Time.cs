// Stand-in for the Unity engine's Time (UnityEngine): frame-stepped time. Every frame advances by a fixed step
// (EngineHost.FrameStep, 1/60 s by default), so time, deltaTime, realtimeSinceStartup and frameCount follow
// the frames and a run is repeatable. During FixedUpdate, deltaTime is fixedDeltaTime, as in Unity.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_Realtime;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;

        public static float time { get { return (float)(s_InFixedUpdate ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        // Moves the clocks one frame of `step` real seconds forward.
        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = step;
            s_DeltaTime = step * timeScale;
            s_Time += s_DeltaTime;
            s_Realtime += step;
        }
    }
}
