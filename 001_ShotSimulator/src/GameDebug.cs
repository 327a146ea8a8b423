using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel of the archery scenes: the slider fixes the aim offset angle arrows fly with, and
/// the text shows how far each arrow struck from where it was aimed.
/// </summary>
public class GameDebug : MonoBehaviour
{
    public static GameDebug ins;

    public Slider offsetAngleSlider;
    public Text resText;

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

    public float GetOffsetAngle()
    {
        return offsetAngleSlider.value;
    }

    public void ShowRes(Vector3 aimPoint, Vector3 hitPoint)
    {
        resText.text = "aim " + aimPoint + "\nhit " + hitPoint + "\noff " + Vector3.Distance(aimPoint, hitPoint).ToString("f3");
    }
}
