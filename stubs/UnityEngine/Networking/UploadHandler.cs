// Stand-in for the Unity engine's UploadHandler (UnityEngine.Networking): the body a UnityWebRequest sends.
namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data { get; set; }

        internal string contentType { get; set; }
    }
}
