using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace OBVATO.Unity
{
    /// <summary>
    /// The pointer the aim device moves over the UI. Each move looks for the topmost interactable
    /// Selectable under it and reports a change of target through OnPointerEnter (null when it
    /// leaves every control).
    /// </summary>
    public class SimulateMouse : MonoBehaviour
    {
        public event Action<Selectable> OnPointerEnter;

        Selectable target;
        readonly List<RaycastResult> results = new List<RaycastResult>();

        public void SetMousePointerPosition(Vector2 position)
        {
            transform.position = position;
            if (!EventSystem.current) return;
            results.Clear();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = position }, results);
            Selectable hit = null;
            foreach (RaycastResult result in results)
            {
                Selectable s = result.gameObject.GetComponentInParent<Selectable>();
                if (s != null && s.interactable)
                {
                    hit = s;
                    break;
                }
            }
            if (hit == target) return;
            target = hit;
            OnPointerEnter?.Invoke(target);
        }
    }
}
