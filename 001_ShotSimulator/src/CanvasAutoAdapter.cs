/*
 * Runs once in Start. It sets the CanvasScaler match weight from the screen's aspect ratio and
 * stretches an optional panel's anchors to fit the device safe area. Missing canvas or scaler
 * references are first taken from this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAutoAdapter : MonoBehaviour
{
    public Canvas canvas;
    public CanvasScaler canvasScaler;
    public RectTransform safeAreaPanel;

    private int lastScreenWidth;
    private int lastScreenHeight;

    private void Start()
    {
        if (canvas == null)
            canvas = GetComponent<Canvas>();

        if (canvasScaler == null)
            canvasScaler = GetComponent<CanvasScaler>();

        ApplyCanvasScalerSettings();
        ApplySafeArea();
    }

    private void ApplyCanvasScalerSettings()
    {
        if (canvasScaler == null) return;

        float screenRatio = (float)Screen.width / Screen.height;
        float referenceRatio = 16f / 9f;

        // 宽屏设备：匹配宽度
        if (screenRatio > referenceRatio)
        {
            canvasScaler.matchWidthOrHeight = 1f;
        }
        // 正常设备：匹配高度
        else
        {
            canvasScaler.matchWidthOrHeight = 0f;
        }

        Debug.Log($"Screen Ratio: {screenRatio}, Match Mode: {canvasScaler.matchWidthOrHeight}");
    }

    private void ApplySafeArea()
    {
        if (safeAreaPanel == null) return;

        Rect safeArea = Screen.safeArea;
        Vector2 anchorMin = safeArea.position;
        Vector2 anchorMax = safeArea.position + safeArea.size;

        // Divides the pixel corners by the screen size to get anchors in 0 to 1. For example, a
        // safe area starting at x 132 on a 2400-wide screen gives anchorMin.x 0.055.
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        safeAreaPanel.anchorMin = anchorMin;
        safeAreaPanel.anchorMax = anchorMax;

        Debug.Log($"Safe Area Applied: {safeArea}");
    }
}
