// Stand-in for the Unity engine's TextGenerationSettings (UnityEngine): how a TextGenerator lays text out.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float lineSpacing;
        public float scaleFactor;
        public bool resizeTextForBestFit;
        internal Vector2 generationExtents;
    }
}
