// Stand-in for the Unity engine's Font (UnityEngine): a font asset; a blank placeholder, as Resources gives for art.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        private Font()
        {
        }
    }
}
