// Stand-in for uGUI's EventSystem (UnityEngine.EventSystems): the current event system, raycasting the UI under a screen point.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
        }

        protected virtual void OnEnable()
        {
            s_Systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Systems.Remove(this);
        }

        // Every active raycaster's hits, front to back: raycasters with the higher sort order first, then each one's own order.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<BaseRaycaster> raycasters = new List<BaseRaycaster>(BaseRaycaster.s_Active);
            raycasters.Sort((a, b) => b.sortOrderPriority.CompareTo(a.sortOrderPriority));
            foreach (BaseRaycaster raycaster in raycasters)
            {
                if (raycaster != null && raycaster.IsActive())
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
        }

        // Whether the mouse is over an object that the UI raycast hits.
        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        // The same for a pointer: a touch by its finger id, the mouse for a negative id; a finger not touching is over nothing.
        public bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData eventData = new PointerEventData(this);
            if (pointerId < 0)
            {
                eventData.position = Input.mousePosition;
            }
            else
            {
                int i = 0;
                while (i < Input.touchCount && Input.GetTouch(i).fingerId != pointerId)
                {
                    i++;
                }
                if (i == Input.touchCount)
                {
                    return false;
                }
                eventData.position = Input.GetTouch(i).position;
            }
            List<RaycastResult> results = new List<RaycastResult>();
            RaycastAll(eventData, results);
            return results.Count > 0;
        }
    }
}
