using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug trace of the legacy arrow sensor's acceleration (in g): show() writes each sample to the
/// scene's instance, if there is one.
/// </summary>
public class DebugLine : MonoBehaviour
{
    static DebugLine ins;

    [SerializeField] Text text;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }

    public static void show(float value)
    {
        if (ins) ins.text.text = value.ToString("f2");
    }
}
