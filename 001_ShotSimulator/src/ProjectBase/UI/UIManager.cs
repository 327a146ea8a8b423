/*
 * Opens, hides and recycles UI views. InitManager must run first: it maps each child
 * UIViewLayerController by its layer and loads every SOUIViewConfig under the Resources path
 * ScriptableObjects/UI, keyed by viewName. ShowUIView either reuses a shown unique view or takes
 * one from the per-name cache or instantiates its prefab, then passes the arguments and pushes it
 * onto its layer. HideUIView pops the view, then caches or destroys it according to its config.
 * Both end with RefreshViewHideState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProjectBase.Res;

namespace ProjectBase.UI
{
    public class UIManager : MonoSingleton<UIManager>
    {
        Dictionary<string, SOUIViewConfig> uiViewConfigDic = new Dictionary<string, SOUIViewConfig>();
        public Camera m_UICamera;
        Dictionary<UIViewLayer, UIViewLayerController> viewLayerControllerDic = new Dictionary<UIViewLayer, UIViewLayerController>();

        /// <summary>
        /// Views currently pushed, in the order they were last shown; unique lookups and
        /// HideAllUIView go through this list.
        /// </summary>
        List<BaseUIView> onShowUIViews = new List<BaseUIView>();

        /// <summary>
        /// Per-viewName queues of popped views kept for reuse under the Cache scheme.
        /// </summary>
        Dictionary<string, Queue<BaseUIView>> uiViewCacheDic = new Dictionary<string, Queue<BaseUIView>>();

        public override void InitManager()
        {
            base.InitManager();
            InitViewLayers();
            InitUIViewConfig();            
        }
        void InitViewLayers()
        {
            UIViewLayerController[] uiLayers = GetComponentsInChildren<UIViewLayerController>();
            for (int i = 0; i < uiLayers.Length; i++)
            {
                // Dictionary.Add throws if two child controllers share a layer; likewise for two
                // configs with the same viewName below.
                viewLayerControllerDic.Add(uiLayers[i].viewLayer, uiLayers[i]);
            }
        }

        void InitUIViewConfig()
        {
            SOUIViewConfig[] configList = Resources.LoadAll<SOUIViewConfig>("ScriptableObjects/UI");
            for (int i = 0; i < configList.Length; i++)
            {
                uiViewConfigDic.Add(configList[i].viewName, configList[i]);
            }
        }
        public BaseUIView ShowUIView(string viewName, params object[] args)
        {
            SOUIViewConfig config = GetUIViewConfig(viewName);

            // Unknown view names return null without touching any layer.
            if (config == null)
            {

                return null;
            }

            BaseUIView uiView = null;
            // A unique view already on screen is taken out of the list here and re-added below, so
            // it moves to the end of the list and its controller moves it to the top of its layer.
            if (config.unique)
            {
                for (int i = 0; i < onShowUIViews.Count; i++)
                {
                    if (onShowUIViews[i].uiViewConfig.viewName == viewName)
                    {
                        uiView = onShowUIViews[i];
                        onShowUIViews.RemoveAt(i);
                        break;
                    }
                }
            }

            // Non-unique views always get another instance, so several copies of one view can be
            // on screen at once.
            if (uiView == null)
            {
                uiView = GetViewFromCacheOrCreateNew(config);
            }

            if (uiView != null)
            {
                // Arguments go in before the push, so a view that is not Visible yet defers
                // UpdateView until the refresh below shows it.
                uiView.SetArguments(args);
                onShowUIViews.Add(uiView);
                // The dictionary indexer throws if no controller exists for the view's layer.
                viewLayerControllerDic[uiView.uiViewConfig.viewLayer].PushUIView(uiView);
            }
            RefreshViewHideState();
            return uiView;
        }
        public BaseUIView GetOnShowUIView(string viewName)
        {
            foreach (var item in onShowUIViews)
            {
                if(item.uiViewConfig.viewName == viewName)
                {
                    return item; 
                }
            }
            return null;
        }

        SOUIViewConfig GetUIViewConfig(string viewName)
        {
            SOUIViewConfig config = null;

            if (uiViewConfigDic.TryGetValue(viewName, out config))
            {

                return config;
            }


            return null;
        }

        BaseUIView GetViewFromCacheOrCreateNew(SOUIViewConfig config)
        {
            BaseUIView view = GetViewFromCache(config);

            if (view == null)
            {

                view = GetViewFromCreateNew(config);
            }

            return view;
        }
        BaseUIView GetViewFromCache(SOUIViewConfig config)
        {
            if (config == null)
            {

                return null;
            }

            BaseUIView view = null;
            Queue<BaseUIView> cacheQueue;
            if (uiViewCacheDic.TryGetValue(config.viewName, out cacheQueue) && cacheQueue != null && cacheQueue.Count > 0)
            {
                view = cacheQueue.Dequeue();
            }

            return view;
        }
        BaseUIView GetViewFromCreateNew(SOUIViewConfig config)
        {
            // Only a BaseUIView on the instantiated root object is initialized and returned.
            GameObject obj = Instantiate(ResourceManager.GetInstance().Load<GameObject>(config.assetName));
            BaseUIView uiView = obj.GetComponent<BaseUIView>();
            if (uiView != null)
            {
                uiView.Init();
            }
            return uiView;
        }



        /// <summary>
        /// 隐藏界面
        /// </summary>
        /// <param name="view"></param>
        public void HideUIView(BaseUIView view)
        {
            if (view == null) return;
            // A view with no controller was never pushed or was already popped (PopupUIView clears
            // the field), so a second hide does nothing.
            if (view.viewLayerController != null)
            {
                onShowUIViews.Remove(view);
                view.viewLayerController.PopupUIView(view);
                CacheUIViewByScheme(view);
                RefreshViewHideState();
            }

        }

        public void HideAllUIView()
        {
            // Walks backwards because each HideUIView call removes the view from this list.
            for (int i = onShowUIViews.Count - 1; i >= 0; i--)
            {
                HideUIView(onShowUIViews[i]);
            }
        }

        void CacheUIViewByScheme(BaseUIView view)
        {
            if (view != null)
            {
                UIViewCacheScheme viewCacheScheme = view.uiViewConfig.cacheScheme;

                // Remove calls OnExit and destroys the object; Cache queues the view under its
                // viewName; any other scheme leaves it as it is.
                switch (viewCacheScheme)
                {
                    case UIViewCacheScheme.Remove:
                        ReleaseUIview(view);
                        break;
                    case UIViewCacheScheme.Cache:
                        CacheUIView(view);
                        break;
                }
            }

        }



        void CacheUIView(BaseUIView view)
        {
            if (view == null) return;


            Queue<BaseUIView> cacheQueue;
            if (!uiViewCacheDic.TryGetValue(view.uiViewConfig.viewName, out cacheQueue))
            {
                cacheQueue = new Queue<BaseUIView>();
                uiViewCacheDic.Add(view.uiViewConfig.viewName, cacheQueue);
            }

            cacheQueue.Enqueue(view);
        }

        void ReleaseUIview(BaseUIView view)
        {
            if (view != null)
            {
                view.OnExit();
                Destroy(view.gameObject);
            }

        }

        void RefreshViewHideState()
        {

            // Layers run from Debug down to BackGround. Each returns whether something on it
            // covers the screen, and that hides the non-alwaysUpdate views on every lower layer.
            // All five layers need a controller.
            bool alreadycovered = false;
            alreadycovered = viewLayerControllerDic[UIViewLayer.Debug].RefreshView(alreadycovered);
            alreadycovered = viewLayerControllerDic[UIViewLayer.Top].RefreshView(alreadycovered);
            alreadycovered = viewLayerControllerDic[UIViewLayer.Popup].RefreshView(alreadycovered);
            alreadycovered = viewLayerControllerDic[UIViewLayer.Base].RefreshView(alreadycovered);
            alreadycovered = viewLayerControllerDic[UIViewLayer.BackGround].RefreshView(alreadycovered);

        }
    }

}
