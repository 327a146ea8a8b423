using UnityEngine;

namespace VelnoVel
{
    /// <summary>
    /// A page that ViewManager shows by class. OnInitView runs once after the prefab is built and
    /// OnShowView(args) on every show; both run after Awake and before Start.
    /// </summary>
    public class ViewBase : MonoBehaviour
    {
        /// <summary>
        /// By default the page takes its class name, so scene paths such as "HomeView/..." find it.
        /// </summary>
        public virtual void OnInitView()
        {
            gameObject.name = GetType().Name;
        }

        /// <summary>
        /// By default the page is drawn above the pages already shown.
        /// </summary>
        public virtual void OnShowView(object[] args)
        {
            transform.SetAsLastSibling();
        }
    }
}
