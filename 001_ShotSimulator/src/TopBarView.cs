using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Home scene's top bar. It shows while at least one view needs it: views call NeedShowIt
/// when they open and DontNeedShowIt when they close.
/// </summary>
public class TopBarView : MonoBehaviour
{
    private static TopBarView ins;
    private static readonly HashSet<object> owners = new HashSet<object>();

    void Awake()
    {
        ins = this;
        Refresh();
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    public static void NeedShowIt(object owner)
    {
        owners.Add(owner);
        Refresh();
    }

    public static void DontNeedShowIt(object owner)
    {
        owners.Remove(owner);
        Refresh();
    }

    private static void Refresh()
    {
        if (ins)
        {
            ins.gameObject.SetActive(owners.Count > 0);
        }
    }
}
