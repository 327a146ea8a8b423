using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ScenesManager : BaseManager<ScenesManager>
{
    /// <summary>
    /// 同步加载场景的方法
    /// </summary>
    /// <param name="name">场景名字</param>
    /// <param name="action">回调函数</param>
    public void LoadScene(string name, UnityAction action)
    {
        //场景同步加载
        SceneManager.LoadScene(name);
        //加载完成之后 再执行想要做的事情
        if (action!=null)
        {
            // SceneManager.LoadScene finishes loading on the next frame, so this runs before the
            // new scene is in place.
            action();
        }
    }

    /// <summary>
    /// 异步加载场景的方法
    /// 这里的异步并非是只工作线程,因为Unity不允许
    /// 异步加载,这里异步指的是,卡住场计算逻辑,同时播放加载界面的画面
    /// </summary>
    /// <param name="name">场景名字</param>
    /// <param name="action">回调函数</param>
    public void LoadSceneAsyn(string name, UnityAction action, LoadSceneMode mode)
    {
        MonoSingleton<MonoManager>.GetInstance().StartCoroutine(ReallyLoadSceneAsyn(name, action, mode));
    }

    /// <summary>
    /// 异步加载场景的协同函数
    /// </summary>
    /// <param name="name"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IEnumerator ReallyLoadSceneAsyn(string name, UnityAction action, LoadSceneMode mode)
    {
        //场景异步加载
        AsyncOperation ao = SceneManager.LoadSceneAsync(name, mode);
        // With activation allowed, isDone becomes true once the scene is active. If activation
        // were off, progress would stop at 0.9 and the loop would never end.
        ao.allowSceneActivation = true;
        //加载场景过程中,执行相关逻辑
        //判断场景是否加载完毕 没有加载完毕 不会跳出循环
        while (!ao.isDone)
        {
            //在这个过程中 可以做一个进度条 更新进度条相关逻辑
            //regress可以得到当前加载承读条的进度
            yield return ao.progress;

        }
        //加载完成之后 再执行想要做的事情
        if (action != null)
        {
            // Runs only after the load and activation are complete.
            action();
        }

    }

    //卸载场景
    public void UnloadSceneAsyn(string name, UnityAction action)
    {
        MonoSingleton<MonoManager>.GetInstance().StartCoroutine(ReallyUnloadSceneAsyn(name, action));
    }

    private IEnumerator ReallyUnloadSceneAsyn(string name, UnityAction action)
    {
        //场景异步卸载
        AsyncOperation ao = SceneManager.UnloadSceneAsync(name);
        ao.allowSceneActivation = true;
        //判断场景是否卸载完毕 没有卸载完毕 不会跳出循环
        while (!ao.isDone)
        {
            //在这个过程中 可以做一个进度条 更新进度条相关逻辑
            //regress可以得到当前加载承读条的进度
            yield return ao.progress;

        }
        //卸载完成之后 再执行想要做的事情
        if (action != null)
        {
            action();
        }
    }
}
