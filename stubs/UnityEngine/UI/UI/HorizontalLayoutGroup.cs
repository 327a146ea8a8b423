// Stand-in for uGUI's HorizontalLayoutGroup (UnityEngine.UI): lays its children out in a row.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool isVertical
        {
            get { return false; }
        }
    }
}
