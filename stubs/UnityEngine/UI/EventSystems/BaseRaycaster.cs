// Stand-in for uGUI's BaseRaycaster (UnityEngine.EventSystems): finds the objects under a screen point for the EventSystem.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Active = new List<BaseRaycaster>();

        public abstract Camera eventCamera { get; }

        // Where this raycaster's hits sort among the others: a higher value lies in front.
        internal abstract int sortOrderPriority { get; }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected virtual void OnEnable()
        {
            s_Active.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Active.Remove(this);
        }
    }
}
