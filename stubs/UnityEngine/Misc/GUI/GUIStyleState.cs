// Stand-in for the Unity engine's GUIStyleState (UnityEngine): the text colour of a GUIStyle in one state.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }
}
