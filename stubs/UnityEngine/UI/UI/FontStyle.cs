// Stand-in for the Unity engine's FontStyle (UnityEngine): the style a Text is drawn in.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }
}
