/*
 * Handles the back key, which is Escape, or Space in standalone mode. On mobile, two presses
 * within 10000 timestamp units quit the app. A single press quits from Entry, returns to Home from
 * game scenes, or else asks the last registered view to handle it. When no view is registered,
 * mobile shows a quit tip. BanTwice resets the timestamp, so a press that one of these cases
 * handles cannot count as the first half of a double press.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuBackController
{
    long lastPressExitTime;
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
            || (CommonConfig.StandaloneMode && Input.GetKeyDown(KeyCode.Space)))
        {
            HandleKeyDownEscape();
        }

        //电脑模式下，所有按钮禁用化序列导航
        if (CommonConfig.StandaloneMode)
        {
            // Every frame, each active Button has Unity's automatic navigation set to None, so
            // buttons spawned later are covered too.
            foreach (Button btn in GameObject.FindObjectsOfType<Button>())
            {
                var nav = btn.navigation;
                nav.mode = Navigation.Mode.None;
                btn.navigation = nav;
            }
        }
    }

    public void HandleKeyDownEscape()
    {
        long tempLastPressExitTime = lastPressExitTime;
        lastPressExitTime = VelnoVel.TimeUtils.GetTimestamp();
        // Example: a first press with lastPressExitTime still 0 gives a huge difference, so it is
        // a single press. A second press within 10000 units quits unless the first called
        // BanTwice.
        if (lastPressExitTime - tempLastPressExitTime < 10000
            && !CommonConfig.StandaloneMode)
        {
            OnTwiceBack();
        }
        else
        {
            if (CommonConfig.StandaloneMode)
            {
                OnOnceBackStandAlone();
            }
            else
            {
                OnOnceBack();
            }
        }
    }

    //这次阻止下次阻塞.
    void BanTwice()
    {
        lastPressExitTime = 0;
    }

    public List<MenuBackInterface> views = new List<MenuBackInterface>();

    /// <summary>
    /// These names must match exactly. The "Game" prefix is checked separately.
    /// </summary>
    static List<string> NeedBackGameScenes = new List<string>() { "DuckHunter", "WildAttack", "FruitMaster" };

    public void OnOnceBack()
    {
        string nowSceneName = SceneManager.GetActiveScene().name;
        if (nowSceneName == "Entry")
        {
            BanTwice();
            Debug.Log("菜单退出: " + nowSceneName);
            Application.Quit();
        }
        else if (nowSceneName.StartsWith("Game") || NeedBackGameScenes.Contains(nowSceneName))
        {
            BanTwice();
            Debug.Log("菜单返回主页");
            SceneManager.LoadScene("Home");
        }
        else if (views.Count > 0)
        {
            BanTwice();
            // views is used as a stack: the most recently added view handles back first, and is
            // removed only when OnMenuBack returns true.
            MenuBackInterface view = views[views.Count - 1];
            if (view.OnMenuBack())
            {
                views.Remove(view);
                Debug.Log("菜单返回成功: " + view);
            }
            else
            {
                Debug.Log("菜单返回失败: " + view);
            }
        }
        else
        {
            if (!CommonConfig.StandaloneMode)
            {
                Debug.Log("菜单退出APP询问");
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("tip_phone-menu-back_quit-app"));
            }
        }
    }
    public void OnOnceBackStandAlone()
    {
        string nowSceneName = SceneManager.GetActiveScene().name;
        if (nowSceneName == "Entry")
        {
            BanTwice();
            Debug.Log("菜单退出: " + nowSceneName);
            Application.Quit();
        }
        else if (nowSceneName.StartsWith("Game") || NeedBackGameScenes.Contains(nowSceneName))
        {
            BanTwice();
            Debug.Log("菜单返回主页");
            SceneManager.LoadScene("Home");
        }
        else if (views.Count > 0)
        {
            BanTwice();
            MenuBackInterface view = views[views.Count - 1];
            // The view is matched by type name. Back does nothing while the game-start view is on
            // top, and that view stays registered.
            if (view.GetType().Name == "GameStartView")
            {//中间开始游戏按钮按键无效
                return;
            }
            if (view.OnMenuBack())
            {
                views.Remove(view);
                Debug.Log("菜单返回成功: " + view);
            }
            else
            {
                Debug.Log("菜单返回失败: " + view);
            }
        }
        else
        {
            if (!CommonConfig.StandaloneMode)
            {
                Debug.Log("菜单退出APP询问");
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByKey("tip_phone-menu-back_quit-app"));
            }
        }
    }

    void OnTwiceBack()
    {
        Debug.Log("菜单退出APP");
        Application.Quit();
    }
}
