// Stand-in for the Unity engine's DownloadHandler (UnityEngine.Networking): keeps the body of a UnityWebRequest's response.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; private set; }

        // The body as UTF-8 text.
        public string text
        {
            get { return data != null ? Encoding.UTF8.GetString(data) : null; }
        }

        internal virtual void ReceiveData(byte[] body)
        {
            data = body;
        }
    }
}
