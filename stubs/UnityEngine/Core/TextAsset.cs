// Stand-in for the Unity engine's TextAsset (UnityEngine): the text and bytes of a file under Assets/Resources.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return reader.ReadToEnd();
            }
        }
        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }
}
