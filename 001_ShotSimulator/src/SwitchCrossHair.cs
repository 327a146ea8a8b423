/*
 * In gun mode, Start swaps this Image's sprite for a crosshair with a set size and a white tint.
 * ShowOldImage then switches between the original sprite and the crosshair. In other modes the
 * image is left alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchCrossHair : MonoBehaviour
{
    Image targetImage;
    public Sprite crossHairSprite;
    Sprite oldImageSprite;
    public Vector2 targetImageSize = new Vector2(98f, 98f);

    // Use this for initialization
    void Start()
    {
        targetImage = GetComponent<Image>();
        // Captured before any swap so ShowOldImage can restore it.
        oldImageSprite = targetImage.sprite;
        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            targetImage.sprite = crossHairSprite;
            targetImage.rectTransform.sizeDelta = targetImageSize;
            targetImage.color = Color.white;
        }
    }

    public void ShowOldImage(bool isOldImage)
    {
        if (GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            if (isOldImage)
            {
                targetImage.sprite = oldImageSprite;
            }
            else
            {
                targetImage.sprite = crossHairSprite;
            }
        }
    }
}
