// Stand-in for the Unity engine's AudioClip (UnityEngine): a sound asset; a blank placeholder, as Resources gives for art.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }
    }
}
