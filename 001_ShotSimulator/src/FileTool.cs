/*
 * Loads a JSON file into a LitJson JsonData tree, returning null when the file is missing or when
 * reading or parsing throws; a thrown exception is logged.
 */
using UnityEngine;
using System.IO;
using LitJson;
using System;
public class FileTool
{
    /// <summary>
    /// 读取Json文件
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static JsonData ReadJson(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                // If the file disappears after the Exists check, opening it throws, and the catch
                // below logs the exception and returns null.
                FileStream fs = new FileStream(path, FileMode.Open);
                StreamReader reader = new StreamReader(fs);
                JsonData rt = JsonMapper.ToObject(reader.ReadToEnd());
                if (fs != null)
                {
                    fs.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                return rt;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return null;
    }
}
