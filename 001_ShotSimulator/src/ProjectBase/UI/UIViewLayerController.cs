/*
 * Keeps the stack of views on one UI layer, with the last list element on top. Each push gives the
 * view a canvas sort order 100 above the current top. A pop recomputes the top from what remains.
 * RefreshView shows or hides the layer's views from top down according to coverScreen and
 * alwaysUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

namespace ProjectBase.UI
{
    public class UIViewLayerController : MonoBehaviour
    {
        public UIViewLayer viewLayer;

        List<BaseUIView> uiViews = new List<BaseUIView>();

        private const int viewSortOrderStep = 100;

        private int topSortOrder = 0;

        public void PushUIView(BaseUIView view)
        {
            if (view == null) return;

            // 已经在该层 -> 只更新置顶顺序即可
            if (view.viewLayerController != null && view.viewLayerController == this)
            {
                // 如果已经是最上层了就不 remove/add
                if (view.ViewSortOrder == topSortOrder)
                    return;
                
                // Example: with A at 100, B at 200 and the top at 200, pushing A again moves it to
                // the end of the list and gives it 300.
                uiViews.Remove(view);
                uiViews.Add(view);

                topSortOrder += viewSortOrderStep;
                view.ViewSortOrder = topSortOrder;
                return;
            }

            // 新加入该层 = 置顶
            uiViews.Add(view);
            view.viewLayerController = this;

            //布局
            view.transform.SetParent(transform);
            // Stretches the view to fill this layer's RectTransform.
            view.GetComponent<RectTransform>().Normalize();//UGUI

            topSortOrder += viewSortOrderStep;
            view.ViewSortOrder = topSortOrder;

            // Runs after the sort order is set and marks the view Nonvisible; UIManager's refresh
            // then decides whether it shows.
            view.OnPush();
        }


        public void PopupUIView(BaseUIView view)
        {
            if (view == null) return;
            if (uiViews.Contains(view))
            {

                uiViews.Remove(view);
                view.ResetUIView();
                view.OnPopup();
            }
            RefreshTopSortOrder();
        }
        public void RefreshTopSortOrder()
        {
            // Continuing the example, popping A (300) from [B, A] resets the top to 200, so the
            // next push gets 300 again.
            topSortOrder = (uiViews.Count == 0) ? 0 : uiViews[uiViews.Count - 1].ViewSortOrder;
        }



        public bool RefreshView(bool alreadycovered)
        {
            // 初始已经有遮罩窗口打开
            if (alreadycovered)
            {
                // 遍历全部窗口，除常驻刷新的窗口外全部隐藏
                for (int i = uiViews.Count - 1; i >= 0; i--)
                {
                    // A higher layer already covers the screen, so only alwaysUpdate views stay
                    // shown here.
                    if (uiViews[i].uiViewConfig.alwaysUpdate)
                    {
                        uiViews[i].OnShow();
                    }
                    else
                    {
                        uiViews[i].OnHide();
                    }
                }
            }
            else
            {
                for (int i = uiViews.Count - 1; i >= 0; i--)
                {
                    var view = uiViews[i];

                    if (view.uiViewConfig.alwaysUpdate)
                    {
                        view.OnShow();
                    }
                    else if (alreadycovered)
                    {
                        // 被上层遮挡了
                        view.OnHide();
                    }
                    else
                    {
                        // 未被遮挡的窗口显示
                        view.OnShow();
                    }

                    // 遇到遮罩窗口后，下面的窗口都被遮挡
                    if (!alreadycovered)
                    {
                        // The first covering view stays shown itself, but every view below it on
                        // this layer and on lower layers is hidden unless it is alwaysUpdate.
                        alreadycovered = view.uiViewConfig.coverScreen;
                    }
                }
            }

            return alreadycovered;
        }

    }
}
