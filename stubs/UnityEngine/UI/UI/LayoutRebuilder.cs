// Stand-in for uGUI's LayoutRebuilder (UnityEngine.UI): lays a UI subtree out at once, widths first, then heights, each
// from the top down: content size fitters size their rectangles, layout groups place their children.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            List<Component> controllers = new List<Component>();
            Collect(layoutRoot, controllers);
            for (int axis = 0; axis < 2; axis++)
            {
                foreach (Component controller in controllers)
                {
                    if (controller is ContentSizeFitter fitter)
                    {
                        fitter.SetLayout(axis);
                    }
                    else
                    {
                        ((LayoutGroup)controller).SetChildrenAlongAxis(axis);
                    }
                }
            }
        }

        // The active, enabled fitters and groups under rect, parents before children, a fitter before its object's group.
        private static void Collect(Transform rect, List<Component> controllers)
        {
            if (!rect.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (ContentSizeFitter fitter in EventSystems.UIBehaviour.ComponentsOf<ContentSizeFitter>(rect.gameObject))
            {
                if (fitter.enabled)
                {
                    controllers.Add(fitter);
                }
            }
            foreach (LayoutGroup group in EventSystems.UIBehaviour.ComponentsOf<LayoutGroup>(rect.gameObject))
            {
                if (group.enabled)
                {
                    controllers.Add(group);
                }
            }
            foreach (Transform child in rect)
            {
                Collect(child, controllers);
            }
        }

        // An element's preferred size on an axis: its layout group's, its text's or its image sprite's; 0 for anything else.
        internal static float GetPreferredSize(RectTransform rect, int axis)
        {
            LayoutGroup group = rect.GetComponent<LayoutGroup>();
            if (group != null && group.IsActive())
            {
                return group.GetPreferredSize(axis);
            }
            Text text = rect.GetComponent<Text>();
            if (text != null && text.IsActive())
            {
                return text.preferredSize[axis];
            }
            Image image = rect.GetComponent<Image>();
            if (image != null && image.IsActive() && image.sprite != null)
            {
                return image.sprite.rect.size[axis];
            }
            return 0f;
        }
    }
}
