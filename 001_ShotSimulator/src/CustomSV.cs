/*
 * Holds the state for a vertically scrolled grid of items of type T, whose item views satisfy
 * IItemBase<T>. The state is the content rect, the visible height, the item size, a column count
 * and a map of the item objects currently shown. UpdateConten reads the content's vertical offset
 * and turns it into the first and last item indices in view, clamped to the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomSV<T, K> where K : IItemBase<T>
{
    private RectTransform content;
    private int viewHeight;
    private List<T> itemList;
    private float itemW;
    private float itemH;
    private int col = 0;
    private Dictionary<int, GameObject> currItemDic = new Dictionary<int, GameObject>();
    private int preMinIndex = -1;
    private int preMaxIndex = -1;

    public CustomSV(RectTransform content, int h, List<T> itemList, float itemW, float itemH)
    {
        this.content = content;
        this.viewHeight = h;
        this.itemList = itemList;
        this.itemW = itemW;
        this.itemH = itemH;
    }

    private void InitContentHeigth()
    {
        content.sizeDelta = new Vector2(col * itemW, (Mathf.CeilToInt((float)itemList.Count / col)) * itemH);
    }

    public void UpdateConten() 
    {
        float pY =  content.anchoredPosition3D.y;

        // Divides the scroll offset by the item height to get the top visible row, then multiplies
        // by the column count to get the first item index of that row.
        int minIndex = IndexLimit((int)((pY / itemH))*col);
        int maxIndex = IndexLimit((int)(((pY + viewHeight) / itemH))*col);

    }

    private int IndexLimit(int index) 
    {
        // With an empty list the upper bound is -1, so any non-negative index comes back as -1.
        return Mathf.Clamp(index, 0, itemList.Count - 1);
    }

}
