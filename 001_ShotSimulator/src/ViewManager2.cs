/*
 * Keeps a static list of live views tagged with their full Resources path, so showing a path first
 * destroys any views already cached under it, and hiding destroys them by the same key. Showing
 * loads the prefab, parents it under child "0" or "1" of ViewMgr.Instance, strips the first
 * CanvasScaler found so the view follows its parent's size instead of the screen, and records it
 * in the cache. HideAllView destroys every cached view, while RemoveView only forgets entries and
 * leaves their objects alive. The test positioning view is created under a caller-given parent but
 * is cached under the same path as the regular positioning view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads view prefabs from Resources under "ValsaNia/Prefabs/Views/", keeps one live instance per
/// path, and fits each view to its parent.
/// </summary>
public class ViewManager2
{
    /// <summary>
    /// Reassigned by every InstantiateView call before the prefab is created.
    /// </summary>
    private static GameObject currentViewParent; // 当前要加载至的父物体（处于ViewMgr中）

    public const string Path_SettingsView = "Home/SettingsView"; // 设置界面
    public const string Path_SocialView = "Home/SocialView"; // 社会界面
    public const string Path_PersonalView = "Home/PersonalView"; // 个人界面
    public const string Path_RankingView = "Home/RankingView"; // 排名界面
    public const string Path_ConnectGuidanceView = "Home/ConnectGuidanceView"; // 连接弓箭界面
    public const string Path_GyrGuidanceView = "Home/GyrGuidanceView"; // 陀螺仪引导界面
    public const string Path_MagGuidanceView = "Home/MagGuidanceView"; // 地磁引导界面
    public const string Path_InfraredView = "Home/InfraredView"; // 红外界面
    public const string Path_InfraredScreenPositioningView = "Home/InfraredScreenPositioningView"; // 红外屏幕界面
    public const string Path_HomeViewTip = "Home/HomeView_Tip"; // 主界面弹窗提示
    public const string Path_GameResultView = "GameResultView"; // 游戏结果界面

    private class ViewCacheInfo //所有被缓存的页面信息
    {
        public string fullPath;
        public GameObject gameObject;
    }

    /// <summary>
    /// Can hold several entries for one path when ShowTestInfraredScreenPositioningView is used. It
    /// also keeps entries whose objects were destroyed elsewhere, until that path is hidden or
    /// shown again.
    /// </summary>
    private static readonly List<ViewCacheInfo> _ViewCacheInfos = new List<ViewCacheInfo>();

    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="path"></param>
    public static void ShowView(string path)
    {
        InstantiateView(path);
    }

    public static GameObject getGameObjectAndShowView(string path)
    {
        return InstantiateView(path);
    }

    /// <summary>
    /// 实例化试图
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private static GameObject InstantiateView(string path)
    {
        var viewType = 0;
        // Only the infrared screen positioning view goes under child "1"; every other path goes
        // under child "0".
        if (path == Path_InfraredScreenPositioningView)
            viewType = 1;
        currentViewParent = ViewMgr.Instance.transform.Find(viewType.ToString()).gameObject;

        var fullPath = "ValsaNia/Prefabs/Views/" + path;
        // Destroy runs at the end of the frame, so the old instance briefly coexists with the new
        // one created below.
        _DestroyExistViews(fullPath); // 销毁已存在的界面

        var go = Object.Instantiate(Resources.Load<GameObject>(fullPath), currentViewParent.transform);
        if (path == Path_GameResultView)
            go.GetComponent<Canvas>().overrideSorting = true;

        var rect = RemoveCanvasScaler(go.transform);
        if (rect != null)
        {
            // 所有UI界面在各分辨率机器都要自动铺满父节点
            if (rect == go.GetComponent<RectTransform>())
            {
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
                rect.localScale = Vector3.one;
            }
            else
            {
                // A nested Canvas is instead centred and given the parent's current rect size,
                // which is not updated if the parent later resizes.
                rect.pivot = new Vector2(0.5f, 0.5f);
                rect.localScale = Vector3.one;
                rect.sizeDelta = ((RectTransform)currentViewParent.transform).rect.size;
                rect.anchoredPosition = Vector2.zero;
            }
        }

        var cache = new ViewCacheInfo();
        cache.fullPath = fullPath;
        cache.gameObject = go;
        _ViewCacheInfos.Add(cache);
        return go;
    }

    /// <summary>
    /// Searches depth first and stops descending at the first Canvas on each branch. If that Canvas
    /// has no CanvasScaler, that branch yields null and its children are not searched. On success
    /// it returns the RectTransform of the Canvas whose scaler was destroyed.
    /// </summary>
    private static RectTransform RemoveCanvasScaler(Transform parent)
    {
        if (parent.GetComponent<Canvas>() != null)
        {
            var canvasScaler = parent.GetComponent<CanvasScaler>();
            if (canvasScaler != null)
            {
                Object.Destroy(canvasScaler);
                return parent.GetComponent<RectTransform>();
            }
        }
        else
        {
            foreach (Transform child in parent)
            {
                var rect = RemoveCanvasScaler(child);
                if (rect != null)
                    return rect;
            }
        }

        return null;
    }

    public static GameObject ShowTestInfraredScreenPositioningView(Transform mParent)
    {
        // No existing views are destroyed first, so each call adds another cache entry under this
        // path. HideView(Path_InfraredScreenPositioningView) destroys all of them.
        var fullPath = "ValsaNia/Prefabs/Views/Home/InfraredScreenPositioningView";
        var go = Object.Instantiate(Resources.Load<GameObject>(fullPath), mParent);

        var positioningView = go.transform.Find("ScreenPositioningView");

        var canvasScaler = positioningView.GetComponent<CanvasScaler>();
        if (canvasScaler != null)
            Object.Destroy(canvasScaler);

        var rect = positioningView.GetComponent<RectTransform>();
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.localScale = Vector3.one;
        // Sizes the view to mParent's parent rect rather than mParent's own, so mParent must have
        // a parent with a RectTransform or the cast fails.
        rect.sizeDelta = ((RectTransform)mParent.parent.transform).rect.size;
        rect.anchoredPosition = Vector2.zero;

        var cache = new ViewCacheInfo();
        cache.fullPath = fullPath;
        cache.gameObject = go;
        _ViewCacheInfos.Add(cache);
        return go;
    }

    /// <summary>
    /// 隐藏所有界面
    /// </summary>
    public static void HideAllView()
    {
        foreach (var info in _ViewCacheInfos)
            if (info.gameObject)
                Object.Destroy(info.gameObject);

        _ViewCacheInfos.Clear();
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    /// <param name="path"></param>
    public static void HideView(string path)
    {
        var fullPath = "ValsaNia/Prefabs/Views/" + path;
        _DestroyExistViews(fullPath);
    }

    /// <summary>
    /// 销毁已存在的界面
    /// </summary>
    /// <param name="fullPath"></param>
    private static void _DestroyExistViews(string fullPath)
    {
        // Destroys every cached view under the path, then drops their entries. A path with no
        // entries does nothing.
        _ViewCacheInfos.FindAll(e => e.fullPath == fullPath).ForEach(e =>
        {
            if (e.gameObject)
                Object.Destroy(e.gameObject);
        });
        _ViewCacheInfos.RemoveAll(e => e.fullPath == fullPath);
    }

    public static void RemoveView(string path)
    {
        var fullPath = "ValsaNia/Prefabs/Views/" + path;
        _RemoveView(fullPath);
    }

    /// <summary>
    /// 移除已存在的界面
    /// </summary>
    /// <param name="fullPath"></param>
    private static void _RemoveView(string fullPath)
    {
        // Entries are dropped without destroying their objects, so HideAllView and HideView can no
        // longer reach them.
        _ViewCacheInfos.RemoveAll(e => e.fullPath == fullPath);
    }
}
