// Stand-in for uGUI's Graphic (UnityEngine.UI): a UI element with a color, a material and a rectangle the pointer can hit.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        // Set when the color, material or shape changed since the mesh was last built.
        private bool m_MeshDirty = true;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    SetAllDirty();
                }
            }
        }

        // The material set on the graphic, or the shared default UI material.
        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (s_DefaultMaterial == null)
                {
                    s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultMaterial;
            }
            set
            {
                if (m_Material != value)
                {
                    m_Material = value;
                    SetAllDirty();
                }
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // The nearest Canvas at or above this object.
        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public virtual void SetAllDirty()
        {
            m_MeshDirty = true;
        }

        public virtual void SetVerticesDirty()
        {
            m_MeshDirty = true;
        }

        // Builds the mesh again, through OnPopulateMesh, into the CanvasRenderer, when something changed.
        internal void Rebuild()
        {
            if (!m_MeshDirty || !IsActive())
            {
                return;
            }
            m_MeshDirty = false;
            CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            canvasRenderer.mesh = vh;
        }

        protected virtual void Awake()
        {
            SetAllDirty();
        }

        protected virtual void Start()
        {
            SetAllDirty();
        }

        // Fills the mesh with the graphic's rectangle in its color, as two triangles.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            vh.Clear();
            UIVertex vert = UIVertex.simpleVert;
            vert.color = color;
            vert.position = new Vector3(r.xMin, r.yMin);
            vh.AddVert(vert);
            vert.position = new Vector3(r.xMin, r.yMax);
            vh.AddVert(vert);
            vert.position = new Vector3(r.xMax, r.yMax);
            vh.AddVert(vert);
            vert.position = new Vector3(r.xMax, r.yMin);
            vh.AddVert(vert);
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // Whether a screen point hits this graphic: inside its rectangle and let through by every ICanvasRaycastFilter on it and above it.
        internal bool Raycast(Vector2 screenPoint, Camera eventCamera)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, eventCamera))
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (ICanvasRaycastFilter filter in ComponentsOf<ICanvasRaycastFilter>(t.gameObject))
                {
                    if (filter is Behaviour behaviour && !behaviour.enabled)
                    {
                        continue;
                    }
                    if (!filter.IsRaycastLocationValid(screenPoint, eventCamera))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
