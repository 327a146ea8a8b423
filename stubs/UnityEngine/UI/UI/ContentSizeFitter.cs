// Stand-in for uGUI's ContentSizeFitter (UnityEngine.UI): when the layout is rebuilt, sizes its rectangle to its content's
// preferred size on the axes set to PreferredSize.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained = 0,
            PreferredSize = 2
        }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get { return m_HorizontalFit; }
            set { m_HorizontalFit = value; }
        }

        internal void SetLayout(int axis)
        {
            if ((axis == 0 ? m_HorizontalFit : m_VerticalFit) != FitMode.PreferredSize)
            {
                return;
            }
            RectTransform rect = (RectTransform)transform;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = LayoutRebuilder.GetPreferredSize(rect, axis) - (rect.rect.size[axis] - sizeDelta[axis]);
            rect.sizeDelta = sizeDelta;
        }
    }
}
