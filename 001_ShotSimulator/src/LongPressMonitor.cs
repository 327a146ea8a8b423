using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells a button's long press from its click: holding it a second raises onLongPress, and
/// isLongPress stays set for the click that ends that press, so the click can stand aside.
/// </summary>
public class LongPressMonitor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool isLongPress;
    public Action onLongPress;

    const float longPressTime = 1f;
    bool pressing;
    float pressTime;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressing = true;
        pressTime = 0;
        isLongPress = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressing = false;
    }

    void Update()
    {
        if (!pressing || isLongPress)
        {
            return;
        }
        pressTime += Time.unscaledDeltaTime;
        if (pressTime >= longPressTime)
        {
            isLongPress = true;
            onLongPress?.Invoke();
        }
    }
}
