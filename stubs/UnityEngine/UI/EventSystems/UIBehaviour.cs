// Stand-in for uGUI's UIBehaviour (UnityEngine.EventSystems): the base of the UI components.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Enabled, on an active object.
        public virtual bool IsActive()
        {
            return enabled && gameObject != null && gameObject.activeInHierarchy;
        }

        // The components of go that are T, in order.
        internal static List<T> ComponentsOf<T>(GameObject go)
        {
            List<T> found = new List<T>();
            foreach (Component c in go.m_Components)
            {
                if (c is T t && !c.m_Destroyed)
                {
                    found.Add(t);
                }
            }
            return found;
        }
    }
}
