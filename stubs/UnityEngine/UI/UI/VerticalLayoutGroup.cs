// Stand-in for uGUI's VerticalLayoutGroup (UnityEngine.UI): lays its children out in a column.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool isVertical
        {
            get { return true; }
        }
    }
}
