/*
 * Loads assets from Resources folders through one shared instance. Load returns the asset at once,
 * while LoadAsync spreads the load over frames in a coroutine hosted on the MonoManager object.
 * When the async load finishes, a GameObject asset is instantiated before it is handed to the
 * callback, and any other asset type is passed as loaded. A missing asset only logs its name, and
 * the callback is not called.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class ResourceManager : BaseManager<ResourceManager>
{
    /// <summary>
    /// 同步加载资源方法
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns>泛型资源控制器</returns>
    public T Load<T>(string name) where T : Object
    {
        return Resources.Load<T>(name);
    }

    /// <summary>
    /// 异步加载资源方法
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns>泛型资源控制器</returns>
    public void LoadAsync<T>(string name, UnityAction<T> action = null) where T : Object
    {
        MonoSingleton<MonoManager>.GetInstance().StartCoroutine(ReallyLoadResourceAsyn<T>(name, action));
    }

    private IEnumerator ReallyLoadResourceAsyn<T>(string name, UnityAction<T> action = null) where T : Object
    {
        ResourceRequest r = Resources.LoadAsync<T>(name);
        yield return r;
        if (r.asset != null)
        {
            //判断是生成对象还是返回资源
            if (action != null)
            {
                if (r.asset is GameObject)
                {
                    // The callback receives a scene copy of the prefab, not the asset itself.
                    action(Object.Instantiate(r.asset) as T);
                }
                else
                {
                    action(r.asset as T);
                }
            }
        }
        else
        {
            Debug.Log($"{name}: null");
        }
    }
}
