using System;
using UnityEngine;

/// <summary>
/// Edge arrows telling which way the aim has left the screen: 0 left, 1 right, 2 bottom, 3 top,
/// -1 on screen. The index comes from FetchOutBoundIndex when a game sets it, otherwise from the
/// screen position of crossHair.
/// </summary>
public class CrossHairOutBoundChecker1 : MonoBehaviour
{
    public RectTransform crossHair;
    public Func<int> FetchOutBoundIndex;

    [SerializeField]
    GameObject arrowLeft;

    [SerializeField]
    GameObject arrowRight;

    [SerializeField]
    GameObject arrowBottom;

    [SerializeField]
    GameObject arrowTop;

    void LateUpdate()
    {
        int index = FetchOutBoundIndex != null ? FetchOutBoundIndex() : OutBoundIndexOf(crossHair.position);
        arrowLeft.SetActive(index == 0);
        arrowRight.SetActive(index == 1);
        arrowBottom.SetActive(index == 2);
        arrowTop.SetActive(index == 3);
    }

    static int OutBoundIndexOf(Vector2 screenPosition)
    {
        if (screenPosition.x < 0)
        {
            return 0;
        }
        if (screenPosition.x > Screen.width)
        {
            return 1;
        }
        if (screenPosition.y < 0)
        {
            return 2;
        }
        if (screenPosition.y > Screen.height)
        {
            return 3;
        }
        return -1;
    }
}
