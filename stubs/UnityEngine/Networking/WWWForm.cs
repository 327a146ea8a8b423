// Stand-in for the Unity engine's WWWForm (UnityEngine): form fields for a POST. The body is URL-encoded, or multipart
// when a file is added.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        private readonly List<(string name, byte[] contents, string fileName, string mimeType)> m_Files = new List<(string, byte[], string, string)>();
        private readonly string m_Boundary = "----UnityForm" + System.Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add((fieldName, contents, fileName, mimeType));
        }

        internal string contentType
        {
            get { return m_Files.Count > 0 ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded"; }
        }

        internal byte[] data
        {
            get
            {
                if (m_Files.Count == 0)
                {
                    List<string> pairs = new List<string>();
                    foreach (KeyValuePair<string, string> pair in m_Fields)
                    {
                        pairs.Add(WebUtility.UrlEncode(pair.Key) + "=" + WebUtility.UrlEncode(pair.Value));
                    }
                    return Encoding.UTF8.GetBytes(string.Join("&", pairs));
                }
                using (MemoryStream body = new MemoryStream())
                {
                    foreach (KeyValuePair<string, string> pair in m_Fields)
                    {
                        Write(body, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + pair.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + pair.Value + "\r\n");
                    }
                    foreach (var file in m_Files)
                    {
                        // A null fileName or mimeType is written here as empty text, whereas Unity
                        // substitutes a file name built from the field name and a default MIME
                        // type.
                        Write(body, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + file.name + "\"; filename=\"" + file.fileName + "\"\r\nContent-Type: " + file.mimeType + "\r\n\r\n");
                        body.Write(file.contents, 0, file.contents.Length);
                        Write(body, "\r\n");
                    }
                    Write(body, "--" + m_Boundary + "--\r\n");
                    return body.ToArray();
                }
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
