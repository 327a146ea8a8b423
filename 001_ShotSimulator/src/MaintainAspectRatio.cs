using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes a RawImage to the aspect ratio of its texture, as large as fits in its parent.
/// </summary>
public class MaintainAspectRatio : MonoBehaviour
{
    public RawImage rawImage;

    public void AdjustSize()
    {
        var texture = rawImage.texture;
        if (texture == null || texture.height == 0)
        {
            return;
        }
        var area = ((RectTransform)rawImage.rectTransform.parent).rect.size;
        float aspect = (float)texture.width / texture.height;
        var size = new Vector2(area.x, area.x / aspect);
        if (size.y > area.y)
        {
            size = new Vector2(area.y * aspect, area.y);
        }
        rawImage.rectTransform.sizeDelta = size;
    }
}
