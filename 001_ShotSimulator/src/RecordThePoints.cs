/*
 * Turns a click on a target image into a ring score. The click is converted into local coordinates
 * of this object and tested against nested squares centred on its pivot. The innermost square that
 * holds the click gives 10 down to 1 points, which are added to GeneratingTarget.gm.score before
 * ShowScore is called and hitCount is raised. Clicks outside the largest square score nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RecordThePoints : MonoBehaviour, IPointerClickHandler
{
    //UI对象
    public RectTransform rectTransform;
    /// <summary>
    /// In this class it is only read, by ystemStopped for its log line.
    /// </summary>
    public int secor;
    public void OnPointerClick(PointerEventData eventData)
    {
        // The hit test uses this object's own RectTransform from GetComponent; the rectTransform
        // field is read only by OnTriggerEnter2D.
        Debug.Log("鼠标点击了");
        Vector2 localPos;//用于接收坐标
       //的点记忆本质上就是	屏幕点击坐标转化成相对UI坐标，将屏幕坐标转化为在指定RectTransform内的局部坐标点，传入参数中前两个为边界，第三个为屏幕坐标，传入camera为null或为overlay时，camera参数为null,第四个out问局部点		
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, null,out localPos))
        {
            Debug.Log(localPos);
            
            // Both |x| and |y| must fit inside a square, so the rings are square. Half-widths grow
            // by 22 up to 110, then by 20 up to 210. For example, a click at (30, -10) misses the
            // ±22 square because x is 30, but it fits ±44 and scores 9.
            if (localPos.y >= -22 && localPos.y <= 22 && localPos.x >= -22 && localPos.x <= 22)
            {
                Debug.Log("得10分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 10;

                // In every branch ShowScore runs before hitCount is incremented.
                GeneratingTarget.gm.ShowScore();

                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -44 && localPos.y <= 44 && localPos.x >= -44 && localPos.x <= 44)
            {
                Debug.Log("得9分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 9;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -66 && localPos.y <= 66 && localPos.x >= -66 && localPos.x <= 66)
            {
                Debug.Log("得8分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 8;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -88 && localPos.y <= 88 && localPos.x >= -88 && localPos.x <= 88)
            {
                Debug.Log("得7分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 7;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -110 && localPos.y <= 110 && localPos.x >= -110 && localPos.x <= 110)
            {
                Debug.Log("得6分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 6;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -130 && localPos.y <= 130 && localPos.x >= -130 && localPos.x <= 130)
            {
                Debug.Log("得5分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 5;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -150 && localPos.y <= 150 && localPos.x >= -150 && localPos.x <= 150)
            {
                Debug.Log("得4分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 4;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -170 && localPos.y <= 170 && localPos.x >= -170 && localPos.x <= 170)
            {
                Debug.Log("得3分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 3;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -190 && localPos.y <= 190 && localPos.x >= -190 && localPos.x <= 190)
            {
                Debug.Log("得2分");
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 2;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
            }
            else if (localPos.y >= -210 && localPos.y <= 210 && localPos.x >= -210 && localPos.x <= 210)
            {
                // This is the last ring, with half-width 210; a click at (215, 0) fails even this
                // test and leaves score and hitCount unchanged.
                GeneratingTarget.gm.score = GeneratingTarget.gm.score + 1;

                GeneratingTarget.gm.ShowScore();
                GeneratingTarget.gm.hitCount = GeneratingTarget.gm.hitCount + 1;
                Debug.Log("得1分");
            }
        }
    }
    /// <summary>
    /// 这是接收的SystemStopped方法	
    /// </summary>
    public void ystemStopped()
    {
        Debug.Log("返回分数" + secor);
    }
    /// <summary>
    /// Logs half the diagonal of rectTransform's size, which is the radius of a circle through its
    /// corners; a 100 by 100 rect gives about 70.71.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        //碰撞器碰撞距离计算
        var w = rectTransform.sizeDelta.x;
        var h = rectTransform.sizeDelta.y;
        Debug.Log(0.5f * Mathf.Sqrt(w * w + h * h));
    }
}
