/*
 * Edits the screen size used for bow rotation through an input field that accepts 1–120. It then
 * shows the size in inches and the suggested viewing distance in meters. An accepted value is
 * stored in UserSettings.bowRotateConvert and saved before the distance is read again. Start sets
 * the slider's maximum and then shows the stored size and distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxScreenDistance : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private Text screenSizeText;
    [SerializeField] private Text distanceText;
    private const float ScreenSizeMax = 128f;

    [SerializeField] private InputField inputSize;

    void Start()
    {
        slider.maxValue = ScreenSizeMax;

        InitForRotateConvert();
    }

    private void RefreshScreenSizeSlider()
    {
        // SetValueWithoutNotify moves the slider without firing its change callbacks.
        slider.SetValueWithoutNotify(UserSettings.ins.bowRotateConvert.screenSize);
        SetScreenSize(UserSettings.ins.bowRotateConvert.screenSize);
        SetScreenDistance(UserSettings.ins.bowRotateConvert.GetAdviseScreenDistance());
    }

    private void SetScreenSize(float v)
    {
        string str = v.ToString("#0");
        screenSizeText.text = str + "Inch";
    }

    private void SetScreenDistance(float v)
    {
        // Shown with two decimals, so a distance of 2.5 is displayed as "2.50M".
        string str = v.ToString("#0.00");
        distanceText.text = str + "M";
    }

    private void InitForRotateConvert()
    {
        inputSize.onEndEdit.AddListener(delegate (string str)
        {
            inputSize.SetTextWithoutNotify("");
            // Text that cannot be parsed leaves parsed at 0, which the range check rejects.
            System.Double.TryParse(str, out double parsed);
            float v = (float)System.Math.Round(parsed, 2);
            if (v < 1 || v > 120)
            {
                PopupMgr.ins.ShowTip(TextAutoLanguage2.GetTextByCNKey("输入值不在常规范围内"));
                return;
            }
            SetScreenSize(v);
            UserSettings.ins.bowRotateConvert.screenSize = v;
            UserSettings.ins.Save();
            // The suggested distance is read again only after the new size has been stored.
            SetScreenDistance(UserSettings.ins.bowRotateConvert.GetAdviseScreenDistance());
        });

        SetScreenSize(UserSettings.ins.bowRotateConvert.screenSize);
        SetScreenDistance(UserSettings.ins.bowRotateConvert.GetAdviseScreenDistance());
    }
}
