// Stand-in for the Unity engine's GUIStyle (UnityEngine): the font size and text colour of an immediate-mode GUI control.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public int fontSize { get; set; }
    }
}
