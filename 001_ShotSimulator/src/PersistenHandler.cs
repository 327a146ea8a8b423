/*
 * Init creates one persistent object, or returns early if ins already exists, and that object's
 * Update drives MenuBackController every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersistenHandler : MonoBehaviour
{
    public static PersistenHandler ins;
    public static void Init()
    {
        //构建全局处理器，处理按键退出。
        if (ins)
        {
            return;
        }
        var go = new GameObject("PersistenHandler");
        ins = go.AddComponent<PersistenHandler>();
        DontDestroyOnLoad(go);
    }

    public MenuBackController menuBackCtr = new MenuBackController();
    void Update()
    {
        menuBackCtr.Update();
    }
}
