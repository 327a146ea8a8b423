/*
 * Shows the slider value with two decimals in a text label. From Start on, every value change is
 * also forwarded to ScreenLocate.Main.SetReDoLocateCalibrationRatio, so ScreenLocate.Main must
 * exist when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 刷新滑动条数值
/// </summary>
public class SliderWithValue : MonoBehaviour
{
    public Slider Sliderr;
    public Text ValueText;

    private string GetValueString()
    {
        return GetValueString(Sliderr.value);
    }

    private string GetValueString(float value)
    {
        string formattedValue = string.Format("{0:F2}", value);
        return formattedValue;
    }

    private void Start()
    {
        ValueText.text = GetValueString();
        Sliderr.onValueChanged.AddListener(UpdateValueText);
        Sliderr.onValueChanged.AddListener(ScreenLocate.Main.SetReDoLocateCalibrationRatio);
    }

    public void UpdateValueText(float value)
    {
        // Zero is shown as 0.01, but only in the label; the forwarded value is still 0.
        if (value == 0)
        {
            ValueText.text = "0.01";
            return;
        }
        ValueText.text = GetValueString(value);
    }
}
