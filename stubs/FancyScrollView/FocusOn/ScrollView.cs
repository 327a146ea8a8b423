// Stand-in for FancyScrollView's FocusOn ScrollView (FancyScrollView.FocusOn, setchi; the project's modified
// sample): a carousel over a list of items with one selected index; no cells are drawn. SelectCell(index,
// selected) moves the focus to an item and reports (index, selected) to the OnSelectionChanged listener;
// SelectNextCell/SelectPrevCell move the focus one item on or back without choosing it. An index outside the
// items is ignored.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FancyScrollView.FocusOn
{
    public class ScrollView : MonoBehaviour
    {
        IList<ItemData> items = new ItemData[0];
        int selectedIndex;
        Action<int, bool> onSelectionChanged;

        public void UpdateData(IList<ItemData> items)
        {
            this.items = items;
            selectedIndex = Mathf.Clamp(selectedIndex, 0, Mathf.Max(items.Count - 1, 0));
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
