/*
 * Scene singleton for components. GetInstance returns the cached instance, or else the first T
 * found among loaded objects, or else a T on a new GameObject named after the type plus "Obj".
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// 获得对象的方法
    /// </summary>
    /// <returns></returns>
    public static T GetInstance()
    {
        if (null == instance)
        {
            instance = FindObjectOfType(typeof(T)) as T;
            if (instance == null)
            {
                instance = new GameObject(typeof(T).ToString() + "Obj", typeof(T)).GetComponent<T>();
            }
        }

        return instance;
    }

    public virtual void InitManager()
    {

    }
}
