using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug slider for the scale that turns the aim's lag into the arrow's launch offset, in place
/// of the bow's shot-level scale.
/// </summary>
public class DebugArrowOffsetAngle : MonoBehaviour
{
    public static DebugArrowOffsetAngle ins;

    public Slider offsetScaleSlider;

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

    public float GetOffsetScaleValue()
    {
        return offsetScaleSlider.value;
    }
}
