using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug trace of arrow flights: each arrow's head is drawn from one update to the next.
/// </summary>
public class ArrowTraceDebug : MonoBehaviour
{
    public static ArrowTraceDebug ins;

    Dictionary<Arrow, Vector3> lastHeads = new Dictionary<Arrow, Vector3>();

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    public void OnArrowUpdate(Arrow arrow)
    {
        Vector3 head = arrow.Head().position;
        if (lastHeads.TryGetValue(arrow, out Vector3 last))
        {
            Debug.DrawLine(last, head, Color.magenta, 5f);
        }
        lastHeads[arrow] = head;
    }
}
