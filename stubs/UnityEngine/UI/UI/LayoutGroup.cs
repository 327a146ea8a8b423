// Stand-in for uGUI's LayoutGroup (UnityEngine.UI): the base of the layout groups; places its active children inside its
// rectangle, less the padding, aligned by childAlignment, when the layout is rebuilt.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { m_ChildAlignment = value; }
        }

        protected RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> children = new List<RectTransform>();
                foreach (Transform child in transform)
                {
                    if (child is RectTransform rect && child.gameObject.activeInHierarchy)
                    {
                        children.Add(rect);
                    }
                }
                return children;
            }
        }

        // The size the group needs on an axis (0 horizontal, 1 vertical) to hold its children at their preferred sizes.
        internal abstract float GetPreferredSize(int axis);

        // Places the children along an axis.
        internal abstract void SetChildrenAlongAxis(int axis);

        protected float GetAlignmentOnAxis(int axis)
        {
            return axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
        }

        // Where the children start on an axis so that the space they need sits aligned in the space there is.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float surplusSpace = rectTransform.rect.size[axis] - requiredSpace;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplusSpace * GetAlignmentOnAxis(axis);
        }

        // Anchors the child at the group's top left and puts it pos from there (down for the vertical axis), size long.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size, float scaleFactor, bool setSize)
        {
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            if (setSize)
            {
                Vector2 sizeDelta = rect.sizeDelta;
                sizeDelta[axis] = size;
                rect.sizeDelta = sizeDelta;
            }
            Vector2 anchoredPosition = rect.anchoredPosition;
            anchoredPosition[axis] = axis == 0 ? pos + size * rect.pivot[axis] * scaleFactor : -pos - size * (1f - rect.pivot[axis]) * scaleFactor;
            rect.anchoredPosition = anchoredPosition;
        }
    }
}
