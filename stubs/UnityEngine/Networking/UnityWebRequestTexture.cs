// Stand-in for the Unity engine's UnityWebRequestTexture (UnityEngine.Networking): a GET whose response is a texture.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerTexture();
            return request;
        }
    }
}
