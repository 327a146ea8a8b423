// Stand-in for FancyScrollView's FocusOn ScrollView (FancyScrollView.FocusOn, setchi; the project's modified
// sample): a carousel over a list of items with one selected index, and a cell for each item: a child named after
// the item's TextId, with an Image and a Button whose click chooses that item. SelectCell(index,
// selected) moves the focus to an item and reports (index, selected) to the OnSelectionChanged listener;
// SelectNextCell/SelectPrevCell move the focus one item on or back without choosing it. An index outside the
// items is ignored.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FancyScrollView.FocusOn
{
    public class ScrollView : MonoBehaviour
    {
        IList<ItemData> items = new ItemData[0];
        int selectedIndex;
        Action<int, bool> onSelectionChanged;

        readonly List<GameObject> cells = new List<GameObject>();

        public void UpdateData(IList<ItemData> items)
        {
            this.items = items;
            selectedIndex = Mathf.Clamp(selectedIndex, 0, Mathf.Max(items.Count - 1, 0));
            cells.ForEach(cell => Destroy(cell));
            cells.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                GameObject cell = new GameObject(items[i].TextId, typeof(RectTransform), typeof(Image), typeof(Button));
                cell.transform.SetParent(transform, false);
                cell.GetComponent<Button>().onClick.AddListener(() => SelectCell(index, true));
                cells.Add(cell);
            }
        }

        public void OnSelectionChanged(Action<int, bool> callback)
        {
            onSelectionChanged = callback;
        }

        public void SelectNextCell()
        {
            SelectCell(selectedIndex + 1, false);
        }

        public void SelectPrevCell()
        {
            SelectCell(selectedIndex - 1, false);
        }

        public void SelectCell(int index, bool selected)
        {
            if (index < 0 || index >= items.Count) return;
            selectedIndex = index;
            onSelectionChanged?.Invoke(index, selected);
        }
    }
}
