// Stand-in for the input module of uGUI (UnityEngine.EventSystems): what the host calls to click or type into a UI object.
// A click runs, as Unity's input module does for a left press and release on the object: pointer down and up on the
// nearest of it and its parents that handles them, then pointer click on the nearest click handler.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    internal static class UIHost
    {
        // The object, or its nearest parent, whose components handle T (active and enabled ones only).
        private static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            foreach (T handler in UIBehaviour.ComponentsOf<T>(go))
            {
                if (!(handler is Behaviour behaviour) || (behaviour.enabled && go.activeInHierarchy))
                {
                    handlers.Add(handler);
                }
            }
            return handlers;
        }

        // The screen point at the centre of the object's rectangle.
        private static PointerEventData PointerAt(GameObject go)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.button = PointerEventData.InputButton.Left;
            if (go.transform is RectTransform rect)
            {
                Canvas.FitScreenAbove(rect);
                Canvas canvas = go.GetComponentInParent<Canvas>();
                Camera cam = canvas != null ? canvas.eventCamera : null;
                eventData.position = RectTransformUtility.WorldToScreenPoint(cam, rect.TransformPoint(rect.rect.center));
            }
            RaycastResult hit = new RaycastResult { gameObject = go, screenPosition = eventData.position };
            eventData.pointerPressRaycast = hit;
            return eventData;
        }

        // Clicks an active object; false when it is inactive or nothing on it or above it handles a press or a click.
        internal static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            PointerEventData eventData = PointerAt(go);
            GameObject down = GetEventHandler<IPointerDownHandler>(go);
            GameObject click = GetEventHandler<IPointerClickHandler>(go);
            if (down != null)
            {
                foreach (IPointerDownHandler handler in Handlers<IPointerDownHandler>(down))
                {
                    handler.OnPointerDown(eventData);
                }
            }
            GameObject up = down ?? click;
            if (up != null)
            {
                foreach (IPointerUpHandler handler in Handlers<IPointerUpHandler>(up))
                {
                    handler.OnPointerUp(eventData);
                }
            }
            if (click != null)
            {
                foreach (IPointerClickHandler handler in Handlers<IPointerClickHandler>(click))
                {
                    handler.OnPointerClick(eventData);
                }
            }
            return down != null || click != null;
        }

        // Drags an active object by a screen distance, as a press on it, one move and a release: begin drag, drag and
        // end drag on the nearest of it and its parents that handle them; false when nothing handles a drag.
        internal static bool Drag(GameObject go, Vector2 delta)
        {
            GameObject drag = go == null || !go.activeInHierarchy ? null : GetEventHandler<IDragHandler>(go);
            if (drag == null)
            {
                return false;
            }
            PointerEventData eventData = PointerAt(go);
            foreach (IBeginDragHandler handler in Handlers<IBeginDragHandler>(drag))
            {
                handler.OnBeginDrag(eventData);
            }
            eventData.position += delta;
            eventData.delta = delta;
            foreach (IDragHandler handler in Handlers<IDragHandler>(drag))
            {
                handler.OnDrag(eventData);
            }
            foreach (IEndDragHandler handler in Handlers<IEndDragHandler>(drag))
            {
                handler.OnEndDrag(eventData);
            }
            return true;
        }

        // Types text into the InputField or TMP_InputField on the object: focus, the new text, the end of the edit.
        internal static bool Type(GameObject go, string text)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            InputField input = go.GetComponent<InputField>();
            if (input != null && input.IsInteractable())
            {
                input.Type(text);
                return true;
            }
            TMPro.TMP_InputField tmpInput = go.GetComponent<TMPro.TMP_InputField>();
            if (tmpInput != null && tmpInput.IsInteractable())
            {
                tmpInput.Type(text);
                return true;
            }
            return false;
        }
    }
}
