// Stand-in for uGUI's HorizontalOrVerticalLayoutGroup (UnityEngine.UI): lays the children out in a row or a column with
// spacing; sizes them to their preferred sizes when it controls them, and shares out the space left when forced to expand.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;
        [SerializeField] protected bool m_ReverseArrangement;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }
        public bool childScaleWidth { get { return m_ChildScaleWidth; } set { m_ChildScaleWidth = value; } }
        public bool childScaleHeight { get { return m_ChildScaleHeight; } set { m_ChildScaleHeight = value; } }
        public bool reverseArrangement { get { return m_ReverseArrangement; } set { m_ReverseArrangement = value; } }

        // A column for a VerticalLayoutGroup, a row otherwise.
        protected abstract bool isVertical { get; }

        // A child's preferred and flexible size on an axis: its own size when not controlled.
        private void GetChildSizes(RectTransform child, int axis, out float preferred, out float flexible)
        {
            bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            if (!controlSize)
            {
                preferred = child.sizeDelta[axis];
                flexible = 0f;
                return;
            }
            preferred = LayoutRebuilder.GetPreferredSize(child, axis);
            // Only the force-expand flag sets the flexible size here, to 1 or 0, and a child's own
            // minimum and flexible sizes are never read, whereas Unity takes both from the child's
            // layout properties and raises the flexible size to at least 1 when force-expand is
            // on.
            flexible = (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight) ? 1f : 0f;
        }

        private float ScaleOf(RectTransform child, int axis)
        {
            return (axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight) ? child.localScale[axis] : 1f;
        }

        internal override float GetPreferredSize(int axis)
        {
            float total = 0f;
            bool alongOtherAxis = isVertical ^ (axis == 1);
            int count = 0;
            foreach (RectTransform child in rectChildren)
            {
                GetChildSizes(child, axis, out float preferred, out float flexible);
                preferred *= ScaleOf(child, axis);
                total = alongOtherAxis ? Mathf.Max(total, preferred) : total + preferred;
                count++;
            }
            if (!alongOtherAxis && count > 0)
            {
                total += m_Spacing * (count - 1);
            }
            return total + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
        }

        private float GetTotalFlexibleSize(int axis)
        {
            float total = 0f;
            foreach (RectTransform child in rectChildren)
            {
                GetChildSizes(child, axis, out float preferred, out float flexible);
                total += flexible;
            }
            return total;
        }

        internal override void SetChildrenAlongAxis(int axis)
        {
            float size = rectTransform.rect.size[axis];
            bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float alignmentOnAxis = GetAlignmentOnAxis(axis);
            System.Collections.Generic.List<RectTransform> children = rectChildren;
            if (m_ReverseArrangement)
            {
                children.Reverse();
            }
            if (isVertical ^ (axis == 1))
            {
                float innerSize = size - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
                foreach (RectTransform child in children)
                {
                    GetChildSizes(child, axis, out float preferred, out float flexible);
                    float scaleFactor = ScaleOf(child, axis);
                    float requiredSpace = Mathf.Clamp(innerSize, 0f, flexible > 0f ? size : preferred);
                    float startOffset = GetStartOffset(axis, requiredSpace * scaleFactor);
                    if (controlSize)
                    {
                        SetChildAlongAxis(child, axis, startOffset, requiredSpace, scaleFactor, true);
                    }
                    else
                    {
                        float offsetInCell = (requiredSpace - child.sizeDelta[axis]) * alignmentOnAxis;
                        SetChildAlongAxis(child, axis, startOffset + offsetInCell, child.sizeDelta[axis], scaleFactor, false);
                    }
                }
                return;
            }
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            float itemFlexibleMultiplier = 0f;
            float totalPreferred = GetPreferredSize(axis);
            float totalFlexible = GetTotalFlexibleSize(axis);
            float surplusSpace = size - totalPreferred;
            if (surplusSpace > 0f)
            {
                if (totalFlexible == 0f)
                {
                    pos = GetStartOffset(axis, totalPreferred - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical));
                }
                else
                {
                    itemFlexibleMultiplier = surplusSpace / totalFlexible;
                }
            }
            float minMaxLerp = totalPreferred > 0f ? Mathf.Clamp01(size / totalPreferred) : 0f;
            foreach (RectTransform child in children)
            {
                GetChildSizes(child, axis, out float preferred, out float flexible);
                float scaleFactor = ScaleOf(child, axis);
                // When space runs short, a controlled child shrinks in proportion toward zero here
                // (two children of preferred size 100, with no padding or spacing, given 150 get
                // 75 each), whereas Unity shrinks children only between their minimum and
                // preferred sizes.
                float childSize = (controlSize ? preferred * minMaxLerp : preferred) + flexible * itemFlexibleMultiplier;
                if (controlSize)
                {
                    SetChildAlongAxis(child, axis, pos, childSize, scaleFactor, true);
                }
                else
                {
                    float offsetInCell = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
                    SetChildAlongAxis(child, axis, pos + offsetInCell, child.sizeDelta[axis], scaleFactor, false);
                }
                pos += childSize * scaleFactor + m_Spacing;
            }
        }
    }
}
