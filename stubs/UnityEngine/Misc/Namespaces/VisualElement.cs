// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): only using lines name this namespace; the smallest declaration that makes it exist.
namespace UnityEngine.UIElements
{
    public class VisualElement { }
}
