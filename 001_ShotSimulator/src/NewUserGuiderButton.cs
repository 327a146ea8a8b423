/*
 * Calls onClick when a pointer is released inside the mask's target rect, passing no camera to the
 * screen-point test.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NewUserGuiderButton : MonoBehaviour, IPointerUpHandler
{
    public Action onClick;

    public void OnPointerUp(PointerEventData eventData)
    {
        if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<HollowOutMask>().GetTarget(), eventData.position))
        {
            onClick();
        }
    }
}
