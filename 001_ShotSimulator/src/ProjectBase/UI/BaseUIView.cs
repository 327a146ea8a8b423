/*
 * Base class for UI views pushed onto layer controllers. Init adds a Canvas and a GraphicRaycaster
 * if they are absent. The view then tracks a state: OnPush marks it Nonvisible and sets its
 * sorting layer, OnShow and OnHide switch between Visible and Nonvisible by moving it along z
 * rather than deactivating it, and OnPopup or OnExit leave it in Cache. SetArguments hands
 * arguments to UpdateArguments at once but puts off UpdateView until the view is shown, unless the
 * config sets alwaysUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace ProjectBase.UI
{
    public class BaseUIView : MonoBehaviour
    {

        public SOUIViewConfig uiViewConfig;
        [HideInInspector]
        public UIViewLayerController viewLayerController;

        private UIViewState m_ViewState;
        public UIViewState ViewState { get { return m_ViewState; } set { m_ViewState = value; } }

        protected Canvas canvas;

        /// <summary>
        /// Set when arguments arrived whose refresh has not yet run; OnShow checks it to run the
        /// deferred UpdateView.
        /// </summary>
        private bool refreshed;


        /// <summary>
        /// Needs the Canvas from Init. Writing turns on overrideSorting so the order applies
        /// independently of parent canvases.
        /// </summary>
        public int ViewSortOrder { 
            get { return canvas.sortingOrder; } 
            set { 
                canvas.overrideSorting = true;
                canvas.sortingOrder = value; 
            } 
        }

        /// <summary>
        /// Must run before any push or sort-order access, since both read canvas.
        /// </summary>
        public void Init()
        {
            InitCanvas();
            InitUIObjects();
        }
        void InitCanvas()
        {
            canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = gameObject.AddComponent<Canvas>();
            }
            if (GetComponent<GraphicRaycaster>() == null)
            {
                gameObject.AddComponent<GraphicRaycaster>();
            }
        }

        protected virtual void InitUIObjects()
        {

        }
        /// <summary>
        /// 界面被压入栈中时
        /// </summary>
        public virtual void OnPush()
        {
            ViewState = UIViewState.Nonvisible;
            UpdateSortLayer();
        }

        /// <summary>
        /// 界面显示
        /// </summary>
        public void OnShow()
        {
            // Repeated calls on an already visible view do nothing, so OnShowCallBack fires only
            // on a real transition.
            if (ViewState != UIViewState.Visible)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
                Vector3 v = transform.localPosition;
                v.z = 0;
                transform.localPosition = v;

                OnShowCallBack();
                ViewState = UIViewState.Visible;

                // Example: SetArguments on a hidden, non-alwaysUpdate view sets refreshed but
                // skips UpdateView; that refresh runs here instead.
                if (refreshed)
                {
                    UpdateView();
                }
            }
        }
        protected virtual void OnShowCallBack()
        {

        }


        /// <summary>
        /// 隐藏界面
        /// </summary>
        public void OnHide()
        {
            if (ViewState != UIViewState.Nonvisible)
            {
                Vector3 v = transform.localPosition;
                // int.MaxValue becomes a float and pushes the view far along z while it stays
                // active.
                v.z = int.MaxValue;
                transform.localPosition = v;

                OnHideCallBack();
                ViewState = UIViewState.Nonvisible;
            }
        }
        protected virtual void OnHideCallBack()
        {

        }

        /// <summary>
        /// 界面从栈中取出时
        /// </summary>
        public virtual void OnPopup()
        {
            // A cached view is left untouched; a visible one is hidden first so that
            // OnHideCallBack runs.
            if (ViewState == UIViewState.Cache)
                return;
            if (ViewState == UIViewState.Visible)
            {
                OnHide();
            }
            ViewState = UIViewState.Cache;
        }

        /// <summary>
        /// 界面退出时
        /// </summary>
        public virtual void OnExit()
        {
            if (ViewState != UIViewState.Cache)
                OnPopup();
        }

        public void SetArguments(params object[] args)
        {
            refreshed = true;
            UpdateArguments(args);
            // With alwaysUpdate, the view refreshes even while hidden.
            if (uiViewConfig.alwaysUpdate || ViewState == UIViewState.Visible)
            {
                UpdateView();
            }
        }
        protected virtual void UpdateArguments(params object[] args)
        {

        }

        public void UpdateView()
        {
            refreshed = false;
            UpdateViewCallBack();
        }

        protected virtual void UpdateViewCallBack()
        {

        }

        void UpdateSortLayer()
        {
            canvas.overrideSorting = true;
            switch (uiViewConfig.viewLayer)
            {
                case UIViewLayer.BackGround:
                    canvas.sortingLayerID = SortingLayer.NameToID("BackGround");
                    break;
                case UIViewLayer.Base:
                    canvas.sortingLayerID = SortingLayer.NameToID("Base");
                    break;
                case UIViewLayer.Popup:
                    canvas.sortingLayerID = SortingLayer.NameToID("Popup");
                    break;
                case UIViewLayer.Top:
                    canvas.sortingLayerID = SortingLayer.NameToID("Top");
                    break;
                case UIViewLayer.Debug:
                    canvas.sortingLayerID = SortingLayer.NameToID("Debug");
                    break;
            }
        }

        public void ResetUIView()
        {
            ViewSortOrder = 0;
            viewLayerController = null;
        }
    }
}
