// Stand-in for the Unity engine's QualitySettings (UnityEngine): the quality settings the code sets, as plain state.
namespace UnityEngine
{
    public static class QualitySettings
    {
        // Frames waited per vertical blank; 0 does not wait (the stand-in never waits).
        public static int vSyncCount { get; set; } = 1;
    }
}
