// Stand-in for the Unity engine's RectTransform (UnityEngine): a Transform placed by anchors, pivot, size and
// anchored position inside its parent's rectangle (the screen for a root).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set
            {
                m_AnchoredPosition = value;
                m_LocalPosition.z = value.z;
            }
        }

        Vector2 ParentSize
        {
            get
            {
                if (m_Parent is RectTransform p) return p.rect.size;
                return new Vector2(Screen.width, Screen.height);
            }
        }

        Vector2 ParentMin
        {
            get { return m_Parent is RectTransform p ? p.rect.min : Vector2.zero; }
        }

        // The point in the parent's rectangle that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                Vector2 size = ParentSize;
                Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return m_Parent is RectTransform ? ParentMin + Vector2.Scale(size, anchor) : Vector2.zero;
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference;
                m_LocalPosition = value;
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        // Sets sizeDelta so that the rect has that size along the axis with the anchors it has.
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sizeDelta = m_SizeDelta;
            sizeDelta[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sizeDelta;
        }

        /// <summary>
        /// Unity's RectTransform has no such member; here CopyTo in Transform calls it to carry the
        /// five layout values over to another RectTransform.
        /// </summary>
        internal void CopyRectTo(RectTransform target)
        {
            target.m_AnchorMin = m_AnchorMin;
            target.m_AnchorMax = m_AnchorMax;
            target.m_AnchoredPosition = m_AnchoredPosition;
            target.m_SizeDelta = m_SizeDelta;
            target.m_Pivot = m_Pivot;
        }
    }
}
