using System;
using System.IO;
using System.Text;
namespace WildAttack
{
    public class CSVUtils: Singleton<CSVUtils>
    {
        public string[][] m_ArrayData;

        /// <summary>
        /// 获取Streaming 路径 
        /// </summary>
        public static string GetStreamingAssetPath()
        {
            return System.Uri.EscapeUriString("file://" + UnityEngine.Application.streamingAssetsPath);
        }

        /// <summary>
        /// 读取CSV 文件
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="fileName">文件名</param>
        /// <returns>string[]</returns>
        public string[] LoadFile(string path, string fileName)
        {
            // m_ArrayData is reset to an empty jagged array on each call, but this method does not
            // fill it.
            m_ArrayData = new string[0][];
            //创建文件读取流
            string fileLocation = path + "/" + fileName;
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileLocation, Encoding.GetEncoding("utf-8"));
            }
            catch
            {
                // Any exception from the read is swallowed, so callers must check for null.
                return null;
            }
            return lines;
        }
    }
}
