/*
 * Turns <a href=...>text</a> tags in a UI Text into clickable regions. Each mesh rebuild scans the
 * text for links and records each link's character range. The range is counted with spaces and
 * line breaks removed, so that character n maps to mesh vertices 4n to 4n+3. Those vertices are
 * grouped into one rectangle per line of link text. A click is converted into local coordinates
 * and tested against the rectangles, and the first hit invokes onClickHref with the href value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

public class HyperlinkText : Text, IPointerClickHandler
{
    /// <summary>
    /// Gets the href value of the clicked link.
    /// </summary>
    public Action<string> onClickHref = null;
    private List<HyperlinkInfo> _hyperlinkInfoList = new List<HyperlinkInfo>();
    private bool _showTestBound = true; //可视化，可删掉
    /// <summary>
    /// Group 1 is the href value, up to the first '&gt;', whitespace or line break; group 2 is the
    /// link text, matched lazily so adjacent links stay separate.
    /// </summary>
    private static Regex _hrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);
    private static Regex _colorRegex = new Regex(@"<color=([^>\n\s]+)>(.*?)(</color>)", RegexOptions.Singleline);

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        // The base mesh must exist first, because InitHyperlinkBox reads its vertices.
        base.OnPopulateMesh(toFill);
        InitHyperlinkInfo();
        InitHyperlinkBox(toFill);
    }

    protected override void Start()
    {
        // Runs once at start and draws translucent overlays over whatever rectangles already
        // exist.
        if (_showTestBound)
            AddVisibleBound();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 localMousePos;
        // Clicks are tested in the same local space as the vertex positions the rectangles were
        // built from.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localMousePos);

        foreach (var linkInfo in _hyperlinkInfoList)
        {
            List<Rect> boxList = linkInfo.BoxList;
            for (int i = 0; i < boxList.Count; i++)
            {
                if (boxList[i].Contains(localMousePos))
                {
                    onClickHref?.Invoke(linkInfo.Name);
                    return; //超链接点击回调 url
                }
            }
        }
    }

    private void InitHyperlinkInfo()
    {
        GetOutputText(text);
    }

    private void InitHyperlinkBox(VertexHelper toFill)
    {
        UIVertex v = new UIVertex();
        foreach (var linkInfo in _hyperlinkInfoList)
        {
            linkInfo.BoxList.Clear();
            // Four vertices per character quad, e.g. characters 5 to 8 cover vertices 20 to 31.
            int startIndex = linkInfo.StartIndex * 4;
            int endIndex = linkInfo.EndIndex * 4;
            // A link whose first vertex lies beyond the mesh gets no rectangle and cannot be
            // clicked.
            if (startIndex < toFill.currentVertCount)
            {
                toFill.PopulateUIVertex(ref v, startIndex);
                Vector3 pos = v.position;
                Bounds bounds = new Bounds(pos, Vector3.zero);
                for (int i = startIndex; i < endIndex; i++)
                {
                    if (i >= toFill.currentVertCount) break;
                    toFill.PopulateUIVertex(ref v, i);
                    pos = v.position;
                    // A vertex to the left of the box marks a wrap to a new line, so the current
                    // box is closed and a new one starts there; a link split over two lines gets
                    // two rectangles.
                    if (pos.x < bounds.min.x)
                    {
                        linkInfo.BoxList.Add(new Rect(bounds.min, bounds.size));
                        bounds = new Bounds(pos, Vector3.zero);
                    }
                    else
                    {
                        bounds.Encapsulate(pos);//扩张可以达到描述文本的每一个字
                    }
                }
                linkInfo.BoxList.Add(new Rect(bounds.min, bounds.size));
            }
        }
    }

    /// <summary>
    /// Only fills _hyperlinkInfoList; the returned string is not used by InitHyperlinkInfo.
    /// </summary>
    private string GetOutputText(string outputText)
    {
        StringBuilder sb = new StringBuilder();
        _hyperlinkInfoList.Clear();
        int indexText = 0;

        foreach (Match match in _hrefRegex.Matches(outputText))
        {
            string cs = outputText.Substring(indexText, match.Index - indexText);

            sb.Append(cs);//追加a标签之前的文字
            // Applied to the whole builder on each match, so startIndex counts visible characters
            // without whitespace. Example: "ab c<a href=x>de</a>" gives startIndex 3 and EndIndex
            // 5.
            sb = sb.Replace(" ", "");//移除所有的空字符
            sb = sb.Replace("\n", "");//移除所有的回车
            int startIndex = sb.Length;
            Group hrefValue = match.Groups[1];//url
            Group hrefText = match.Groups[2];//text
            Match firstColor = _colorRegex.Match(hrefText.Value);
            // When the color pattern yields more than three groups, the text inside the first
            // color tag replaces the link text, so the color tags do not add to the length.
            if (firstColor.Groups.Count > 3)
            {
                hrefText = firstColor.Groups[2]; //去除color的影响,内层color
            }
            sb.Append(hrefText.Value);//追加a标签里面有颜色的文本,其中的空格和回车会被去掉，不计入长度
            HyperlinkInfo info = new HyperlinkInfo
            {
                StartIndex = startIndex,
                EndIndex = startIndex + hrefText.Value.Replace(" ", "").Replace("\n", "").Length,
                Name = hrefValue.Value,
            };
            indexText = match.Index + match.Length;
            _hyperlinkInfoList.Add(info);
        }
        sb.Append(outputText.Substring(indexText, outputText.Length - indexText));
        return sb.ToString();
    }

    private void AddVisibleBound()
    {
        int index = 0;
        foreach (var linkInfo in _hyperlinkInfoList)
        {
            // One random translucent color per link, so all rectangles of a link match.
            Color randomColor = new Color(UnityEngine.Random.Range(0, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 0.2f);
            index++;
            foreach (var rect in linkInfo.BoxList)
            {
                GameObject go = new GameObject();
                go.name = string.Format("GOBoundBox[{0}]", linkInfo.Name);
                go.transform.SetParent(gameObject.transform);
                RectTransform rectTransform = go.AddComponent<RectTransform>();
                rectTransform.sizeDelta = rect.size;
                rectTransform.localPosition = new Vector3(rect.position.x + rect.size.x / 2, rect.position.y + rect.size.y / 2, 0);
                Image image = go.AddComponent<Image>();
                image.color = randomColor;
                // The overlays must not take raycasts, or they would block clicks meant for the
                // text.
                image.raycastTarget = false;
            }
        }
    }

    private class HyperlinkInfo
    {
        public int StartIndex;
        public int EndIndex;
        public string Name;
        public List<Rect> BoxList = new List<Rect>();
    }
}
