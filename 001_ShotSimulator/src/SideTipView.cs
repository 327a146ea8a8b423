/*
 * Each call adds a coloured Text line, destroyed after 3 s, to a persistent canvas. The first call
 * builds that canvas, with a bottom-right vertical layout, and keeps its component in ins.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Server notices at the right edge of the screen, newest at the bottom, each for 3 s.
/// </summary>
public class SideTipView : MonoBehaviour
{
    private static SideTipView ins;

    public static void ShowTip(string text, Color color)
    {
        // Unity's bool test is also false for a destroyed object, so the canvas is rebuilt if it
        // was destroyed.
        if (!ins)
        {
            GameObject go = new GameObject(nameof(SideTipView), typeof(RectTransform));
            Canvas canvas = go.AddComponent<Canvas>();
            canvas.sortingOrder = 999;
            VerticalLayoutGroup layout = go.AddComponent<VerticalLayoutGroup>();
            layout.childAlignment = TextAnchor.LowerRight;
            DontDestroyOnLoad(go);
            ins = go.AddComponent<SideTipView>();
        }
        GameObject tip = new GameObject("Tip", typeof(RectTransform));
        tip.transform.SetParent(ins.transform, false);
        Text uiText = tip.AddComponent<Text>();
        uiText.text = text;
        uiText.color = color;
        uiText.fontSize = 28;
        uiText.alignment = TextAnchor.MiddleRight;
        Destroy(tip, 3f);
    }
}
