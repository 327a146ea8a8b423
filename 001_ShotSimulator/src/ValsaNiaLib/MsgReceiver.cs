/*
 * Routes text messages of the form tag|content to subscribers of onMessage and prefixes log output
 * with a fixed tag. The single instance is created on first access to ins and kept across scene
 * loads.
 */
using UnityEngine;

namespace ValsaNiaLib
{
public class MsgReceiver : MonoBehaviour
{
    private static MsgReceiver _ins;
    public static MsgReceiver ins
    {
        get
        {
            if(_ins == null)
            {
                GameObject go = new GameObject("MsgReceiver");
                _ins = go.AddComponent<MsgReceiver>();
                GameObject.DontDestroyOnLoad(go);
            }
            return _ins;
        }
    }

    public void Log(string info)
    {
        Debug.Log("[MsgReceiver] " + info);
    }

    public void Warn(string info)
    {
        Debug.LogWarning("[MsgReceiver] " + info);
    }

    public void Error(string info)
    {
        Debug.LogError("[MsgReceiver] " + info);
    }

    public System.Action<string, string> onMessage;
    public void OnMessage(string msg)// 消息格式：tag|content，如：lebo.onConnectGL|
    {
        Debug.Log("[MsgReceiver] OnMessage: " + msg);
        int start = 0;
        // The message must contain a '|'. For "lebo.onError|bad", end is 12 and tag is
        // "lebo.onError"; start then becomes 13 and content is "bad".
        int end = msg.IndexOf("|");
        string tag = msg.Substring(start, end);

        start += (end + 1);
        end = msg.Length - start;
        string content = "";
        // A trailing '|' leaves end at zero, so content stays empty.
        if(end > 0)
        {
            content = msg.Substring(start, end);
        }

        onMessage?.Invoke(tag, content);
    }

    public void OnLocationUpdate(string msg)
    {
    }
}
}
