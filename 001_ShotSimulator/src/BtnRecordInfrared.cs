/*
 * Records up to four infrared spot positions, one per click. Each click takes the first spot in
 * the shared ScreenLocate buffer, converts its camera pixel position to a local position on the
 * positioning view's background, moves the current marker there and redraws the view's lines. The
 * index cycles 0 to 3, so infraredSigns needs at least four entries, and the label names the next
 * point; Reset returns to the first.
 */
using NativeMeasureSys;
using o0InfraredLocate.CALRAREX;
using o0InfraredLocate.CALRAREX.ScreenLocateExample;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 屏幕定位记录红外亮点按钮
/// </summary>
public class BtnRecordInfrared : MonoBehaviour
{
    [SerializeField] private InfraredScreenPositioningView screenPositioningView = null;
    [SerializeField] private List<RectTransform> infraredSigns = null;
    [SerializeField] private Text btnText = null;

    private int operateIndex = 0;

    private void Start()
    {
        var posCalibratView = GetComponent<Button>();
        posCalibratView.onClick.AddListener(OnClick_RecordInfrared);
    }

    private string[] btnHint = new string[]
    {
        "记录红外点(1)",
        "记录红外点(2)",
        "记录红外点(3)",
        "记录红外点(4)",
    };

    public void Reset()
    {
        operateIndex = 0;
        btnText.text = btnHint[operateIndex];
    }

    public void OnClick_RecordInfrared()
    {
        // An empty buffer gives null through FirstOrDefault and the null-conditional, so the click
        // only logs a warning and the index stays put.
        var InfraredCameraPos = ScreenLocate.Main.infraredSpotBuffer.FirstOrDefault()?.CameraLocation;
        if (InfraredCameraPos == null)
        {
            Debug.LogWarning("在识别区域内，没有找到红外亮点");
            return;
        }

        infraredSigns[operateIndex].localPosition =
            InfraredCameraPos.Value.pixelToLocalPosition_AnchorCenter(
                ScreenLocate.Main.CameraSize,
                screenPositioningView.Bg.rectTransform.rect
            );
        screenPositioningView.SetLinePos();

        // After the fourth point the index wraps, e.g. (3 + 1) % 4 = 0, so the next click
        // overwrites the first marker.
        operateIndex = (operateIndex + 1) % 4;
        btnText.text = btnHint[operateIndex];
    }
}
