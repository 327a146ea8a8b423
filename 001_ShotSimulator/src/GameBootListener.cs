/*
 * Runs at app start via RuntimeInitializeOnLoadMethod. It instantiates the SB_EventSystem prefab
 * from Resources, then initializes AudioMgr, PersistenHandler and MsgReceiver in that order,
 * logging each step.
 */
using UnityEngine;

public class GameBootListener : MonoBehaviour
{
    /// <summary>
    /// 项目启动时调用
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
        Debug.Log("===游戏启动===");
        Debug.Log("===游戏初始化开始===");

        Instantiate(Resources.Load("Prefabs/" + nameof(SB_EventSystem)));
        Debug.Log($"{nameof(SB_EventSystem)} Loaded");

        AudioMgr.Init();
        Debug.Log($"{nameof(AudioMgr)} Inited");
        PersistenHandler.Init();
        Debug.Log($"{nameof(PersistenHandler)} Inited");
        ValsaNiaLib.MsgReceiver.ins.ToString();
        Debug.Log($"{nameof(ValsaNiaLib.MsgReceiver)} Inited");

        Debug.Log("===游戏初始化完成===");

    }
}
