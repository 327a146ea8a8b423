using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelnoVel
{
    /// <summary>
    /// Keeps one page per view class under its child "0", built from the prefab
    /// "Prefabs/Views/&lt;class name&gt;". It lives across scenes, so pages marked don't-destroy
    /// survive DestroyAllViewsExcludeDontDestroy and can be resumed later.
    /// </summary>
    public class ViewManager<T> : MonoBehaviour where T : ViewManager<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (!_instance)
                {
                    GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster));
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }

        private readonly Dictionary<Type, ViewBase> _views = new Dictionary<Type, ViewBase>();
        private readonly HashSet<Type> _dontDestroyTypes = new HashSet<Type>();

        protected virtual void Awake()
        {
            if (_instance && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = (T)this;
            DontDestroyOnLoad(gameObject);
            if (!transform.Find("0"))
            {
                GameObject root = new GameObject("0", typeof(RectTransform));
                root.transform.SetParent(transform, false);
                RectTransformUtils.MakeRectTransformFullScreen((RectTransform)root.transform);
            }
        }

        /// <summary>
        /// Shows the page of class V, building it first if it does not exist.
        /// </summary>
        public V ShowView<V>(params object[] args) where V : ViewBase
        {
            V view = GetView<V>();
            if (!view)
            {
                GameObject prefab = Resources.Load<GameObject>("Prefabs/Views/" + typeof(V).Name);
                view = Instantiate(prefab, transform.Find("0")).GetComponent<V>();
                _views[typeof(V)] = view;
                view.OnInitView();
            }
            view.gameObject.SetActive(true);
            view.OnShowView(args);
            return view;
        }

        public void DestroyView<V>(params object[] args) where V : ViewBase
        {
            V view = GetView<V>();
            _views.Remove(typeof(V));
            if (view)
            {
                Destroy(view.gameObject);
            }
        }

        /// <summary>
        /// Hides the page but keeps it, with its state, for ResumeView.
        /// </summary>
        public void HideView<V>() where V : ViewBase
        {
            V view = GetView<V>();
            if (view)
            {
                view.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows again a page that HideView hid; a page that does not exist stays absent.
        /// </summary>
        public void ResumeView<V>() where V : ViewBase
        {
            V view = GetView<V>();
            if (view)
            {
                view.gameObject.SetActive(true);
            }
        }

        public void SetViewDontDestroy<V>(bool dontDestroy) where V : ViewBase
        {
            if (dontDestroy)
            {
                _dontDestroyTypes.Add(typeof(V));
            }
            else
            {
                _dontDestroyTypes.Remove(typeof(V));
            }
        }

        public void DestroyAllViewsExcludeDontDestroy()
        {
            foreach (Type type in new List<Type>(_views.Keys))
            {
                if (_dontDestroyTypes.Contains(type))
                {
                    continue;
                }
                if (_views[type])
                {
                    Destroy(_views[type].gameObject);
                }
                _views.Remove(type);
            }
        }

        /// <summary>
        /// The live page of class V, or null; a page destroyed from outside counts as gone.
        /// </summary>
        private V GetView<V>() where V : ViewBase
        {
            _views.TryGetValue(typeof(V), out ViewBase view);
            return view as V;
        }
    }
}
