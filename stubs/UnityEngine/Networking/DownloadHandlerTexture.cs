// Stand-in for the Unity engine's DownloadHandlerTexture (UnityEngine.Networking): decodes the response body (PNG or JPG)
// into a Texture2D.
namespace UnityEngine.Networking
{
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void ReceiveData(byte[] body)
        {
            base.ReceiveData(body);
            Texture2D decoded = new Texture2D(0, 0);
            texture = decoded.LoadImage(body) ? decoded : null;
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }
}
