// Stand-in for the Unity engine's Canvas (UnityEngine): the root of a UI. A root screen canvas covers the screen, scaled by
// scaleFactor; it holds its sorting state and, on ForceUpdateCanvases, lays out its layout groups and rebuilds the meshes
// of changed graphics.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                m_ScaleFactor = value;
                FitScreen();
            }
        }

        [field: SerializeField]
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        [field: SerializeField]
        public int sortingOrder { get; set; }

        [field: SerializeField]
        public bool overrideSorting { get; set; }

        [field: SerializeField]
        public int sortingLayerID { get; set; }

        // The camera of a camera-space or world-space canvas; a screen overlay has none.
        public Camera worldCamera { get; set; }

        // The camera that sees the canvas: none for a screen overlay (or a camera-space canvas without a camera), the main
        // camera for a world-space canvas without one.
        internal Camera eventCamera
        {
            get
            {
                if (renderMode == RenderMode.ScreenSpaceOverlay || (renderMode == RenderMode.ScreenSpaceCamera && worldCamera == null))
                {
                    return null;
                }
                return worldCamera != null ? worldCamera : Camera.main;
            }
        }

        // The outermost canvas this one is in, or itself.
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas canvas = t.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        root = canvas;
                    }
                }
                return root;
            }
        }

        internal bool isRootCanvas
        {
            get
            {
                return rootCanvas == this;
            }
        }

        // A root overlay canvas spans the screen: its size is the screen divided by the scale factor, its centre the screen's centre.
        internal void FitScreen()
        {
            if (!isRootCanvas || eventCamera != null)
            {
                return;
            }
            RectTransform rt = (RectTransform)transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            rt.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
            rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }

        // Fits the root canvas above t, if there is one, to the screen.
        internal static void FitScreenAbove(Transform t)
        {
            Canvas canvas = t.GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                canvas.rootCanvas.FitScreen();
            }
        }

        public static void ForceUpdateCanvases()
        {
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                if (canvas.enabled && canvas.isRootCanvas)
                {
                    canvas.FitScreen();
                    UI.LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)canvas.transform);
                    foreach (UI.Graphic graphic in canvas.GetComponentsInChildren<UI.Graphic>())
                    {
                        graphic.Rebuild();
                    }
                }
            }
        }
    }
}
