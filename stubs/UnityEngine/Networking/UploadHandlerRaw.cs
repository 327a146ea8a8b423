// Stand-in for the Unity engine's UploadHandlerRaw (UnityEngine.Networking): sends the given bytes as the request body.
namespace UnityEngine.Networking
{
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
