/*
 * Turns a horizontal ScrollRect into an endless carousel that snaps the item nearest the panel's
 * reference point into place. Items are registered in itemList and laid out left to right with
 * spacing. UpdateItems recycles an item that has left the view to the opposite end of the row when
 * a gap would open at an edge. Pointer and drag events switch the shared snapping flag: dragging
 * turns it off and recycles items as the content moves, and releasing picks a target index that
 * Update then eases towards each frame. onItemChange reports the new target as soon as it is
 * chosen, not when the motion ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.Events;
namespace OBVATO
{
    /// <summary>
    /// Expects a ScrollRect on the same GameObject. The lazy getters below fetch it and the
    /// RectTransform on first use.
    /// </summary>
    public class ScrollPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Statics registers the content's existing non-prefab children in Start. Dynamic leaves
        /// them unregistered, so items must be added through AddItem.
        /// </summary>
        public enum InitType
        {
            Statics,
            Dynamic
        }

        private ScrollRect _scrollRect;
        private ScrollRect scrollRect
        {
            get
            {
                if (!_scrollRect)
                {
                    _scrollRect = GetComponent<ScrollRect>();
                }
                return _scrollRect;
            }
        }
        private RectTransform _rectTransform;
        private RectTransform rectTransform
        {
            get
            {
                if (!_rectTransform)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }
                return _rectTransform;
            }
        }

        public InitType initType;
        /// <summary>
        /// Added to the half width in contentPosition, so it shifts the point that items snap to
        /// along x.
        /// </summary>
        public int offset;  // 边缘补偿
        public int startIndex;// 开始的索引
        /// <summary>
        /// Gap between neighbours. Every layout step advances by an item's width plus spacing.
        /// </summary>
        public int spacing;
        public bool openReceiveItemViewInfo = false;
        /// <summary>
        /// Raised once per item at the end of each UpdateItems, and only while
        /// openReceiveItemViewInfo is true.
        /// </summary>
        public UnityEvent<RectTransform, Vector3, Vector2> onReceiveItemViewInfo;
        public UnityEvent<RectTransform, int> onItemChange = default;
        [Tooltip("以下节点将作为预制体，不加入ItemList中作为滚动内容，组件初始化时会隐藏预制体。")]
        public List<GameObject> prefabs;
        [SerializeField]
        public List<RectTransform> itemList = new List<RectTransform>();

        /// <summary>
        /// -1 means no selection, so the first SetCurrentItemIndex call always fires onItemChange.
        /// </summary>
        private int currentItemIndex = -1;
        /// <summary>
        /// While true, Update eases the content toward itemList[snapIndex].
        /// </summary>
        private bool snapping = false;
        private int snapIndex = 0;

        /// <summary>
        /// Re-expresses the content position in a frame centred on the panel. With width 800 and
        /// offset 0, a localPosition.x of 0 reads as -400, and writing -400 stores 0 again. In this
        /// frame, item x plus contentPosition.x is the item's distance from the reference point,
        /// which the bound checks and FindNearestItemToCenter rely on.
        /// </summary>
        private Vector3 contentPosition
        {
            get
            {
                Vector3 pos = scrollRect.content.localPosition;
                pos.x -= rectTransform.sizeDelta.x / 2 + offset;
                pos.y += rectTransform.sizeDelta.y / 2;
                return pos;
            }
            set
            {
                value.x += rectTransform.sizeDelta.x / 2 + offset;
                value.y -= rectTransform.sizeDelta.y / 2;
                scrollRect.content.localPosition = value;
            }
        }

        /// <summary>
        /// Leftmost item by local x, or null when the list is empty. On a tie the earlier item
        /// wins, and the same holds for maxItem.
        /// </summary>
        private RectTransform minItem
        {
            get
            {
                RectTransform result = null;
                foreach (var item in itemList)
                {
                    if (!result || item.localPosition.x < result.localPosition.x)
                    {
                        result = item;
                    }
                }
                return result;
            }
        }
        private RectTransform maxItem
        {
            get
            {
                RectTransform result = null;
                foreach (var item in itemList)
                {
                    if (!result || item.localPosition.x > result.localPosition.x)
                    {
                        result = item;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Fires onItemChange only when the index actually changes. index must be a valid list
        /// index.
        /// </summary>
        private void SetCurrentItemIndex(int index)
        {
            if (index != currentItemIndex)
            {
                currentItemIndex = index;
                onItemChange.Invoke(itemList[index], index);
            }
        }
        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < scrollRect.content.childCount; i++)
            {
                var child = scrollRect.content.GetChild(i).GetComponent<RectTransform>();
                // Prefab children are hidden and never registered. In Dynamic mode the other
                // children are also skipped.
                if (prefabs.Contains(child.gameObject))
                {
                    child.gameObject.SetActive(false);
                }
                else
                {
                    if (initType == InitType.Statics)
                    {
                        AddItem(child);
                    }
                }
            }
            UpdateItems();
            // snapping is still false here, so the content jumps straight to startIndex instead of
            // easing.
            SelectItemByStartIndex();
        }

        public void SelectItemByStartIndex()
        {
            if (startIndex >= 0 && startIndex < itemList.Count)
            {
                SetCurrentItemIndex(startIndex);
                snapIndex = startIndex;
                MoveItemToCenter(itemList[startIndex]);
            }
        }

        private void Update()
        {
            if (snapping)
            {
                // If snapIndex has run past the end after removals or clearing, it is pulled back
                // to the last index and used next frame. With an empty list it becomes -1 and
                // nothing moves.
                if (snapIndex >= 0 && snapIndex < itemList.Count)
                {
                    var item = itemList[snapIndex];
                    MoveItemToCenter(item);
                }
                else if (snapIndex >= itemList.Count)
                {
                    snapIndex = itemList.Count - 1;
                }
            }
        }

        /// <summary>
        /// 更新Item的位置，实现无限滚动，必须横向滚动。
        /// </summary>
        public void UpdateItems()
        {
            if (itemList.Count == 0) return;
            if (!scrollRect.horizontal) return;

            var min = minItem;
            var max = maxItem;
            // Reference point in item coordinates. Whichever end of the row is closer to it gets
            // refilled, and equal distances skip recycling.
            var content = -contentPosition.x;
            var minDist = Mathf.Abs(min.localPosition.x - content);
            var maxDist = Mathf.Abs(max.localPosition.x - content);

            if (minDist < maxDist) // 左边距离较近
            {
                // While the leftmost item's left edge is still inside the view, the previous list
                // item (wrapping) is moved to its left. The loop stops when that neighbour is
                // still visible (null) or the new item reaches past the edge.
                for (var item = min; item && IsInMinBound(item); item = RenderNextItem(item, -1))
                {
                }
            }
            else if (maxDist < minDist) // 右边较近
            {
                for (var item = max; item && IsInMaxBound(item); item = RenderNextItem(item, 1))
                {
                }
            }

            if (openReceiveItemViewInfo)
            {
                var contentPos = contentPosition;
                foreach (var item in itemList)
                {
                    // Position is relative to the reference point. The size passed is the panel's,
                    // not the item's.
                    var pos = contentPos + item.localPosition;
                    var size = rectTransform.sizeDelta;
                    onReceiveItemViewInfo.Invoke(item, pos, size);
                }
            }
        }

        /// <summary>
        /// True when the item's left edge lies right of the panel's left edge. Example: width 800
        /// gives a bound of -400; an item at -250 with width 200 has its left edge at -350, so a
        /// gap shows and this returns true.
        /// </summary>
        private bool IsInMinBound(RectTransform item)
        {
            var pos = item.localPosition.x + contentPosition.x - item.sizeDelta.x / 2;
            return pos > -rectTransform.sizeDelta.x / 2;
        }
        private bool IsInMaxBound(RectTransform item)
        {
            var pos = item.localPosition.x + contentPosition.x + item.sizeDelta.x / 2;
            return pos < rectTransform.sizeDelta.x / 2;
        }
        /// <summary>
        /// True only when the item is wholly off either side, so partly visible items are never
        /// moved.
        /// </summary>
        private bool IsOutBound(RectTransform item)
        {
            var x1 = item.localPosition.x + contentPosition.x + item.sizeDelta.x / 2;
            if (x1 < -rectTransform.sizeDelta.x / 2)
            {
                return true;
            }
            var x2 = item.localPosition.x + contentPosition.x - item.sizeDelta.x / 2;
            if (x2 > rectTransform.sizeDelta.x / 2)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Takes the list neighbour (wrapping, so index 0 going -1 takes the last item) and, if it
        /// is fully hidden, places it beside item. Example: item at x 0, relativeIndex -1,
        /// neighbour width 200, spacing 10 gives x -210. Returns null otherwise, which ends the
        /// caller's loop.
        /// </summary>
        private RectTransform RenderNextItem(RectTransform item, int relativeIndex)
        {
            var index = itemList.IndexOf(item);
            index += relativeIndex;
            if (index < 0)
            {
                index = itemList.Count - 1;
            }
            else if (index >= itemList.Count)
            {
                index = 0;
            }
            var nextItem = itemList[index];
            if (IsOutBound(nextItem))
            {
                var pos = nextItem.localPosition;
                pos.x = item.localPosition.x + relativeIndex * (nextItem.sizeDelta.x + spacing);
                nextItem.localPosition = pos;
                return nextItem;
            }
            return null;
        }

        /// <summary>
        /// 将Item放入滚动面板中，并加入到面板的列表中。
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(RectTransform item)
        {
            // Only horizontal panels are re-parented and laid out; otherwise the item is just
            // appended.
            if (scrollRect.horizontal)
            {
                item.SetParent(scrollRect.content);
                var pos = item.localPosition;
                pos.x = 0;
                // The new item follows the last registered item. Example: lastItem at 420, new
                // width 200, spacing 10 gives 630. Items recycling has moved beyond lastItem are
                // first pushed right by their own width plus spacing to keep that slot free.
                if (itemList.Count > 0)
                {
                    var lastItem = itemList[itemList.Count - 1];// 获取最后.
                    foreach (var it in itemList)
                    {
                        if (it.localPosition.x > lastItem.localPosition.x)//将比最后一个元素更后的元素向后推.
                        {
                            var pos2 = it.localPosition;
                            pos2.x += it.sizeDelta.x + spacing;
                            it.localPosition = pos2;
                        }
                    }
                    pos.x = lastItem.localPosition.x + item.sizeDelta.x + spacing;//!将新元素移到最后.
                }
                pos.y = 0;
                pos.z = 0;
                item.localPosition = pos;
            }
            itemList.Add(item);
        }
        /// <summary>
        /// 从面板的列表中移除指定item。
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItem(RectTransform item)
        {
            // Compared before removal, while the index still refers to this item.
            if (itemList.IndexOf(item) == currentItemIndex)
            {
                currentItemIndex = -1;
            }
            itemList.Remove(item);
            if (scrollRect.horizontal)
            {
                // Each remaining item to the right of the removed one moves left by its own width
                // plus spacing. The removed GameObject is then destroyed.
                foreach (var it in itemList)
                {
                    if (it.localPosition.x > item.localPosition.x)
                    {
                        var pos = it.localPosition;
                        pos.x -= it.sizeDelta.x + spacing;
                        it.localPosition = pos;
                    }
                }
            }
            Destroy(item.gameObject);
        }

        public void ClearItems()
        {
            // Destroys the GameObjects, not just the list entries.
            foreach (var item in itemList)
            {
                Destroy(item.gameObject);
            }
            itemList.Clear();
            currentItemIndex = -1;
        }

        private RectTransform FindNearestItemToCenter()
        {
            RectTransform result = null;

            Vector3 posDelta = contentPosition;
            foreach (var item in itemList)
            {
                // Picks the smallest absolute distance from the reference point; ties keep the
                // earlier item.
                if (!result || Mathf.Abs(item.localPosition.x + posDelta.x - 0) < Mathf.Abs(result.localPosition.x + posDelta.x - 0))
                {
                    result = item;
                }
            }
            return result;
        }


        public void MoveNearestItemToCenter()
        {
            if (itemList.Count == 0)
            {
                return;
            }
            var item = FindNearestItemToCenter();
            // The target and the change event are set now, and Update performs the movement.
            snapping = true;
            snapIndex = itemList.IndexOf(item);
            SetCurrentItemIndex(snapIndex);
        }

        private void MoveItemToCenter(RectTransform item)
        {
            var pos = contentPosition;
            // Works out to -item.x, so an item at 630 gives a target content x of -630 in the
            // centred frame.
            pos.x -= (item.localPosition.x + contentPosition.x);

            // Within one unit, snapping ends and the exact target is written. Otherwise Lerp
            // covers deltaTime*5 of the remaining distance, about a twelfth per frame at 60 fps.
            if (Mathf.Abs(contentPosition.x - pos.x) < 1)
            {
                snapping = false;
            }
            contentPosition = snapping ? Vector3.Lerp(contentPosition, pos, Time.deltaTime * 5) : pos;
            UpdateItems();
        }

        /// <summary>
        /// Only the sign of direction matters. The step wraps at both ends, and 0 falls back to the
        /// nearest item.
        /// </summary>
        public void MoveNextToCenter(int direction)
        {
            if (itemList.Count == 0)
            {
                return;
            }
            if (direction == 0)
            {
                MoveNearestItemToCenter();
                return;
            }
            var item = FindNearestItemToCenter();
            var index = itemList.IndexOf(item);
            if (direction < 0)
            {
                index--;
            }
            if (direction > 0)
            {
                index++;
            }
            if (index < 0)
            {
                index = itemList.Count - 1;
            }
            if (index >= itemList.Count)
            {
                index = 0;
            }
            snapping = true;
            snapIndex = index;

            SetCurrentItemIndex(snapIndex);
        }

        #region 事件处理
        /// <summary>
        /// Pointer down and begin drag stop easing, so the content follows the pointer.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            snapping = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            UpdateItems();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            MoveNearestItemToCenter();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            snapping = false;
        }

        /// <summary>
        /// Resumes easing toward the current snapIndex, so a press without a drag returns to the
        /// previous item. End drag chooses a new nearest item instead.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            snapping = true;
        }
        #endregion
    }
}
