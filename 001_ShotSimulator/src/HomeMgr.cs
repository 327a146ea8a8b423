/*
 * Sets up and tears down the home scene. Awake registers this object as the static instance,
 * initialises persistence, shows the home view, spawns overlay prefabs and preloads the
 * role-select and PK match views. If the view manager has no child "1", Awake creates it with the
 * transform and anchors of child "0". Start then either schedules a local user (standalone) or
 * connects to the server. OnDestroy clears the instance and closes views.
 */
using System.IO;
using VelnoVel;
using o0MagnetometerCalibrater;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class HomeMgr : MonoBehaviour
{
    public static HomeMgr ins;
    void Awake()
    {
        ins = this;

        PersistenHandler.Init();

        ViewManager<ViewMgr>.Instance.ShowView<HomeView>();
        Instantiate(SceneResourceManager.Instance.GetPrefab("DeviceBatteryView"));
        Instantiate(SceneResourceManager.Instance.GetPrefab("AuthLoginMask"));
        Instantiate(SceneResourceManager.Instance.GetPrefab("NewUserGuiderManager"));
        // Marking these two views don't-destroy keeps them out of
        // DestroyAllViewsExcludeDontDestroy in OnDestroy, which is why they are hidden separately
        // there.
        ViewManager<ViewMgr>.Instance.SetViewDontDestroy<RoleSelectView>(true);
        ViewManager<ViewMgr>.Instance.SetViewDontDestroy<PKMatchView>(true);
        // 预加载游戏画面比例背景View, 避免Awake方法中报异常
        ViewManager<ViewMgr>.Instance.ResumeView<RoleSelectView>();
        ViewManager<ViewMgr>.Instance.ResumeView<PKMatchView>();

        // 预准备用于实时屏幕比例调整的容器RectTransform
        if (ViewManager<ViewMgr>.Instance.transform.Find("1") == null)
        {
            // Child "0" must exist here; its local position, rotation and scale are read without a
            // null check.
            Transform src = ViewManager<ViewMgr>.Instance.transform.Find("0");
            GameObject dstObj = new GameObject("1");
            dstObj.transform.SetParent(ViewManager<ViewMgr>.Instance.transform);
            dstObj.transform.localPosition = src.localPosition;
            dstObj.transform.localRotation = src.localRotation;
            dstObj.transform.localScale = src.localScale;
            RectTransform dst = dstObj.AddComponent<RectTransform>();
            RectTransform srcRect = src.GetComponent<RectTransform>();
            // Anchors and offsets are copied only when "0" has a RectTransform; otherwise "1"
            // keeps its default anchors.
            if (srcRect != null)
            {
                dst.anchorMin = srcRect.anchorMin;
                dst.anchorMax = srcRect.anchorMax;
                dst.offsetMin = srcRect.offsetMin;
                dst.offsetMax = srcRect.offsetMax;
            }
        }

        InfraredDemo.Create();

        // 根据配置设备
        if (CommonConfig.StandaloneModeOrPlatformB)
        {
            DevicesHolder.Init();
        }
    }

    void Start()
    {
        Time.timeScale = 1;

        if (CommonConfig.StandaloneMode)
        {
            void _delay_new_user()
            {
                new UserPlayer();
            }
            // UserPlayer is created 0.1 seconds later through a tween callback, not during Start
            // itself.
            DoTweenUtil.CallDelay(0.1f, _delay_new_user);

            if (CommonConfig.StandaloneModeOrPlatformB)
            {
                StandaloneAPI.InitTimeCounter();
            }
        }
        else
        {
            UserPlayer.ConnectServer();
        }
    }

    void OnDestroy()
    {
        // Only clear the static reference if it still points to this instance, so a newer HomeMgr
        // that replaced it stays registered.
        if (ins == this)
        {
            ins = null;
        }
        ViewManager<ViewMgr>.Instance.DestroyAllViewsExcludeDontDestroy();
        // Home's screens that ViewManager2 opened (settings, friends...) go with it too.
        ViewManager2.HideAllView();
        ViewManager<ViewMgr>.Instance.HideView<RoleSelectView>();
        ViewManager<ViewMgr>.Instance.HideView<PKMatchView>();
    }
}
