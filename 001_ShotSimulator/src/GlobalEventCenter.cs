/*
 * Holds app-wide callbacks for scene load, scene destroy, simulated-mouse toggling and the
 * calibration view. The getter creates the host on first access and marks it to survive scene
 * loads.
 */
using System;
using UnityEngine;

public class GlobalEventCenter : MonoBehaviour
{
    static GlobalEventCenter _ins;
    public static GlobalEventCenter ins
    {
        get
        {
            if (!_ins)
            {
                _ins = new GameObject("GlobalEventCenter").AddComponent<GlobalEventCenter>();
                DontDestroyOnLoad(_ins);
            }
            return _ins;
        }
    }

    //当有游戏场景的Loaded()
    public Action onGameSceneLoad;
    //任何场景销毁
    public Action onGameSceneDestroy;
    //模拟鼠标展示
    public Action<bool> onSimulateMouseAwakeChanged;
    //设备校准视图展示
    public Action<bool> onDeviceCalibrateViewAwakeChanged;

    private void OnDestroy()
    {
        // The static is cleared only when it points to this instance, so the next access to ins
        // builds a fresh host.
        if (_ins == this) _ins = null;
    }
}
