using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug readout of the aim module's attitude (Euler angles in degrees); it exists only where a
/// scene puts it.
/// </summary>
public class BowQuatDebug : MonoBehaviour
{
    public static BowQuatDebug ins;

    [SerializeField] Text text;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this) ins = null;
    }

    public void ShowModuleQuat(Vector3 eulerAngles)
    {
        text.text = eulerAngles.ToString();
    }
}
