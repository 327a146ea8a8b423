using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug text with the pitch and yaw offsets the last arrow was launched with.
/// </summary>
public class DebugArrowOffsetAngle2 : MonoBehaviour
{
    public static DebugArrowOffsetAngle2 ins;

    public Text offsetText;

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

    public void SetOffsetAngles(float pitch, float yaw)
    {
        offsetText.text = "x " + pitch.ToString("f2") + "  y " + yaw.ToString("f2");
    }
}
