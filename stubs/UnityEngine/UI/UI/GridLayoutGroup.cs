// Stand-in for uGUI's GridLayoutGroup (UnityEngine.UI): lays its children out as equal cells, row by row from the top left,
// as many to a row as the width holds.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;

        private int ColumnCount(float width)
        {
            // There is no check here for a cell width plus spacing of zero or less, which Unity
            // takes as unlimited columns.
            return Mathf.Max(1, Mathf.FloorToInt((width - m_Padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        internal override float GetPreferredSize(int axis)
        {
            int count = rectChildren.Count;
            int columns = axis == 0 ? Mathf.CeilToInt(Mathf.Sqrt(count)) : ColumnCount(rectTransform.rect.width);
            int cells = axis == 0 ? columns : Mathf.CeilToInt(count / (float)columns);
            float padding = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            return padding + (m_CellSize[axis] + m_Spacing[axis]) * cells - m_Spacing[axis];
        }

        internal override void SetChildrenAlongAxis(int axis)
        {
            System.Collections.Generic.List<RectTransform> children = rectChildren;
            int columns = ColumnCount(rectTransform.rect.width);
            // Rows here ignore the height; Unity also caps them at the rows the height holds,
            // which moves the aligned start.
            int rows = Mathf.CeilToInt(children.Count / (float)columns);
            int cellsOnAxis = axis == 0 ? Mathf.Min(columns, children.Count) : rows;
            float required = cellsOnAxis * m_CellSize[axis] + (cellsOnAxis - 1) * m_Spacing[axis];
            float start = GetStartOffset(axis, required);
            for (int i = 0; i < children.Count; i++)
            {
                int cell = axis == 0 ? i % columns : i / columns;
                SetChildAlongAxis(children[i], axis, start + (m_CellSize[axis] + m_Spacing[axis]) * cell, m_CellSize[axis], 1f, true);
            }
        }
    }
}
