/*
 * Drives uGUI with a pointer position from InfraredCameraHelper instead of the mouse. The helper's
 * event stores screenPos. Each Update aims the snipe camera at that point, raycasts the UI there,
 * and hovers the first interactable Selectable by sending pointer exit and enter. OnShooting,
 * which Space also triggers, then clicks or drags the hovered control.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using InfraredManager;
using BlobSpace;
using JetBrains.Annotations;
public class VirtualMouse : MonoSingleton<VirtualMouse>
{
    public Vector2 screenPos = Vector2.zero;

    bool m_TacticalMode;
    public bool TacticalMode
    {
        get
        {
            return m_TacticalMode;
        }
        set
        {
            m_TacticalMode = value;
            PlayerPrefs.SetInt("TacticalMode", m_TacticalMode ? 1 : 0);
        }
    }

    public Camera m_SnipeCamera;

    EventSystem m_eventSystem;
    PointerEventData m_pointerEvent;
    /// <summary>
    /// Holds the control that was just clicked, which is not hovered again until the pointer
    /// reaches another control or empty space, so one hover cannot click repeatedly.
    /// </summary>
    Selectable m_excluded;
    Selectable m_currentSelectable;
    RaycastResult m_currentRaycastResult;

    // handlers
    UnityEngine.EventSystems.IPointerClickHandler m_clickHandler;
    UnityEngine.EventSystems.IDragHandler m_dragHandler;

    public override void InitManager()
    {
        base.InitManager();
        m_eventSystem = EventSystem.current;
        // A single reusable event object is shared by raycasts, hover and click calls, and it
        // always reports the left button.
        m_pointerEvent = new PointerEventData(m_eventSystem);
        m_pointerEvent.button = UnityEngine.EventSystems.PointerEventData.InputButton.Left;
        InfraredCameraHelper.GetInstance().OnPositionUpdate += OnPositionUpdate;
        // Setting the value through the property writes the restored value back to PlayerPrefs.
        TacticalMode = PlayerPrefs.HasKey("TacticalMode") ? PlayerPrefs.GetInt("TacticalMode") == 1 : false; 
    }

    private void OnDestroy()
    {
        InfraredCameraHelper.GetInstance().OnPositionUpdate -= OnPositionUpdate;
    }

    public bool IsSelectUIObject()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }

    private void OnPositionUpdate(Vector2 position, Vector2 cameraLocation)
    {
        screenPos = position;
    }
    void UpdateSnipeCameraVisualAngle()
    {
        // The screen point is projected 50 units in front of the main camera, and the snipe camera
        // looks at that world point.
        m_SnipeCamera.transform.LookAt(Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 50)));
    }
    void Update()
    {
        UpdateSnipeCameraVisualAngle();
        m_pointerEvent.position = screenPos;

        List<RaycastResult> results = new List<RaycastResult>();
        m_eventSystem.RaycastAll(m_pointerEvent, results);

        if (results.Count > 0)
        {
            bool found = false;
            // Only the first hit with an interactable Selectable in its parents counts;
            // non-selectable hits before it are skipped.
            foreach (RaycastResult result in results)
            {
                Selectable s = result.gameObject.GetComponentInParent<Selectable>();
                if (s != null && s.interactable)
                {
                    if (s != m_excluded && s != m_currentSelectable)
                    {
                        Select(s);
                        m_currentRaycastResult = result;
                    }
                    found = true;
                    break;
                }
            }
            // The pointer is over UI but not over a usable control, so the current control is
            // un-hovered while the excluded one is kept.
            if (!found && m_currentSelectable)
            {
                Select(null, m_excluded);
            }
        }
        else if (m_currentSelectable || m_excluded)
        {
            Select(null);

        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            OnShooting(0);
        }
    }
    public void OnShooting(float speed)
    {
        if (m_currentSelectable)
        {
            if (m_clickHandler != null)
            {
                m_clickHandler.OnPointerClick(m_pointerEvent);
                // After a click, the control is un-hovered and excluded, so the next shot needs a
                // fresh hover.
                Select(null, m_currentSelectable);
            }
            else if (m_dragHandler != null)
            {
                // The drag handler receives the raycast that selected the control as its press
                // raycast.
                m_pointerEvent.pointerPressRaycast = m_currentRaycastResult;
                m_dragHandler.OnDrag(m_pointerEvent);
            }
        }
    }

    void Select(Selectable s, Selectable exclude = null)
    {
        // reset the last selected control
        m_excluded = exclude;
        // The old control gets its exit before the new one gets its enter, so two controls are
        // never highlighted at once.
        if (m_currentSelectable)
        {
            m_currentSelectable.OnPointerExit(m_pointerEvent);
        }

        // select the new control
        m_currentSelectable = s;
        if (m_currentSelectable)
        {
            m_currentSelectable.OnPointerEnter(m_pointerEvent);
            m_clickHandler = m_currentSelectable.GetComponent<UnityEngine.EventSystems.IPointerClickHandler>();
            m_dragHandler = m_currentSelectable.GetComponent<UnityEngine.EventSystems.IDragHandler>();
        }
    }
}
