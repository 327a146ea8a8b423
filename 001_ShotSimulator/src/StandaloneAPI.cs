/*
 * Static helpers for coin-operated standalone play. They keep a millisecond countdown of paid
 * time, which the per-scene counter advances each frame from wall-clock deltas. Pause and resume
 * choose their method by the active scene name. A one-time hook spawns the counter prefab in game
 * scenes, and a forced return to Home unwinds the open menu stack. The countdown is static, so it
 * survives scene loads. StartGameTimeCountDown must run before DoGameTimeCountDown; otherwise the
 * first delta is measured from zero and empties the countdown.
 */
using System.Collections.Generic;
using VelnoVel;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StandaloneAPI
{
    /// <summary>强制返回首页，用在 游戏内看视频断开连接</summary>
    public static void ForceBackHome()
    {
        SceneManager.LoadScene("Home");
        if (PersistenHandler.ins)
        {
            // Newest view first, each view is removed before its OnMenuBack runs.
            List<MenuBackInterface> arr = PersistenHandler.ins.menuBackCtr.views;
            while (arr.Count > 0)
            {
                MenuBackInterface view = arr[arr.Count - 1];
                arr.RemoveAt(arr.Count - 1);
                view.OnMenuBack();
            }
        }
    }

    /// <summary>
    /// The same key is used to add and remove the pause lock, so ResumeGame releases exactly the
    /// lock PauseGame took.
    /// </summary>
    static UnityEngine.Object _GameLocker = new UnityEngine.Object();

    public static void PauseGame()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "Game" && GameMgr.ins)
        {
            GameMgr.ins.addLockerForGamePause(_GameLocker);
        }
        else if (sceneName == "DuckHunter" || sceneName == "WildAttack" || sceneName == "FruitMaster")
        {
            // These mini-game scenes pause by stopping Time.timeScale; any other scene is left
            // alone.
            Time.timeScale = 0;
        }
    }

    public static void ResumeGame()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        if (sceneName == "Game" && GameMgr.ins)
        {
            GameMgr.ins.removeLockerForGamePause(_GameLocker);
        }
        else if (sceneName == "DuckHunter" || sceneName == "WildAttack" || sceneName == "FruitMaster")
        {
            Time.timeScale = 1;
        }
    }

    static long _GameTimeCountDownMS = 0;

    /// <summary>秒</summary>
    static void AddGameTimeCountDown(long second)
    {
        _GameTimeCountDownMS += second * 1000;
    }
    public static long GetGameTimeCountDown()
    {
        return _GameTimeCountDownMS;
    }

    static long _LastTimeMS = 0;

    public static void StartGameTimeCountDown()
    {
        _LastTimeMS = TimeUtils.GetTimestamp();
    }

    public static void DoGameTimeCountDown()
    {
        long currTimeMS = TimeUtils.GetTimestamp();
        long duration = currTimeMS - _LastTimeMS;
        _LastTimeMS = currTimeMS;
        // Example: with 120000 ms left and 16 ms since the last call this gives 119984; the result
        // is clamped at 0.
        _GameTimeCountDownMS -= duration;
        if (_GameTimeCountDownMS < 0)
        {
            _GameTimeCountDownMS = 0;
        }
    }

    static bool _TimeCounterInited = false;

    public static void InitTimeCounter()
    {
        if (_TimeCounterInited)
        {
            return;
        }
        _TimeCounterInited = true;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            string sceneName = scene.name;
            // The "Game" prefix matches any scene whose name starts with it, while PauseGame
            // checks for "Game" exactly.
            if (sceneName.StartsWith("Game") || sceneName == "DuckHunter" || sceneName == "WildAttack" || sceneName == "FruitMaster")
            {
                // Skipped only when the distance display is off and the timer is turned off.
                if (!GameMgr.bShowDistance && GameMgr.turnOffTimer)
                {
                    return;
                }
                GameObject.Instantiate(Resources.Load<GameObject>("GameTimeCounterSA"));
            }
        };
    }

    public static void InsertCoinForAddTime()
    {
        // Each coin adds 300 s, which is 300000 ms.
        AddGameTimeCountDown(300);
        Debug.Log("UserSettings.ins.PerRoundCoin:" + UserSettings.ins.PerRoundCoin);
        Debug.Log("UserSettings.ins.PerRoundSeconds:" + UserSettings.ins.PerRoundSeconds);
    }

}
