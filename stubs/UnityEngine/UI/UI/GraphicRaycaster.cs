// Stand-in for uGUI's GraphicRaycaster (UnityEngine.UI): finds the graphics of its canvas under a screen point, front to back.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas
        {
            get { return GetComponent<Canvas>(); }
        }

        public override Camera eventCamera
        {
            get { return canvas.eventCamera; }
        }

        internal override int sortOrderPriority
        {
            get { return canvas.sortingOrder; }
        }

        // Graphics later in the hierarchy are drawn over earlier ones, so they come first.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            c.FitScreen();
            Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic graphic = graphics[i];
                if (graphic.raycastTarget && graphic.IsActive() && graphic.Raycast(eventData.position, eventCamera))
                {
                    resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, module = this, screenPosition = eventData.position });
                }
            }
        }
    }
}
