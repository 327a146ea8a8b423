/*
 * Lets the user mark the four corners of the screen area in a fixed order. A point comes from a
 * double click in the view, or from the aim device's cross-button event, which takes the first
 * detected infrared spot. Each point is checked against the positioning view's mask, drawn as a
 * marker and added to the optional outline, and it advances the hint image and instruction text.
 * After the fourth point the shape is validated: an invalid one removes the last point, and a
 * valid one sets bComplete. The complete button then hands the four positions to the positioning
 * view in reverse order and finishes the manual step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PointMarker : MonoBehaviour
{
    // 标记页面标题提示
    [Tooltip("标记页面标题提示")] [SerializeField] TextAutoLanguage2 instructionText;

    public Button undoButton;
    public Button completeButton;
    public bool bComplete = false;
    public GameObject markerPrefab;
    public Transform markerParent;
    /// <summary>
    /// Last source position handed toward MarkPoint, in normalized or camera coordinates depending
    /// on the input; it is set even when the mask check then rejects the point.
    /// </summary>
    Vector2 oldPoint = Vector2.zero;
    List<Vector2> markedPoints = new(); //储存点在UI内的坐标
    /// <summary>
    /// Indexed by currentPointIndex, so corners are requested top-left, top-right, bottom-right,
    /// bottom-left.
    /// </summary>
    private string[] directions = { "TipTopLeft", "TipTopRight", "TipBottomRight", "TipBottomLeft" };

    List<GameObject> markerObjects = new();

    public UnityEngine.UI.Image[] hintImages; //提示图片
    /// <summary>
    /// Number of placed markers, 0 to 4; it also selects the hint image and direction text.
    /// </summary>
    int currentPointIndex = 0;

    [SerializeField]
    private InfraredScreenPositioningView infraredScreenPositioningView; // 外界红外屏幕矩形管理器

    //是否显示之前校准记忆的四边形
    [Tooltip("存在校准数据时候显示")] [SerializeField]
    private CALRAREX.LineGenerator line;

    // Start is called before the first frame update
    void Start()
    {
        // Subscribes only when AimHandler exists; OnDestroy mirrors the same check to unsubscribe.
        if (AimHandler.ins)
        {
            AimHandler.ins.OnCrossBtnEvent += OnRecordInfrared;
        }

        UpdateInstruction();

        // 注册撤消按钮事件
        undoButton.onClick.AddListener(UndoLastPoint);

        //注册完成位置按钮事件
        completeButton.onClick.AddListener(CompletePoint);

        bComplete = false;
        ShowHintImage(0);
    }

    void OnDestroy()
    {
        if (AimHandler.ins)
        {
            AimHandler.ins.OnCrossBtnEvent -= OnRecordInfrared;
        }
    }

    float lastClickTime = 0;
    float doubleClickThreshold = 0.30f;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0)) // 检查是否为双击
        {
            float clickTime = Time.time;
            // Two presses within 0.3 s count as a double click. lastClickTime is updated on each
            // press, so every further quick press also counts.
            if (clickTime - lastClickTime <= doubleClickThreshold)
            {
                // With four points placed, double clicks are ignored and lastClickTime stays
                // unchanged.
                if (currentPointIndex >= 4)
                {
                    return;
                }

                Vector3 mousePos = Input.mousePosition;
                var x = mousePos.x;
                var y = mousePos.y;

                //鼠标点击在UI上？
                float xx = x / Screen.width;
                float yy = y / Screen.height;
                xx = Math.Clamp(xx, 0, 1);
                yy = Math.Clamp(yy, 0, 1);

                var relative_screen_pos =
                    new Vector2(xx * ScreenLocate.Main.getUVCTexture.width, yy * ScreenLocate.Main.getUVCTexture.height);
                oldPoint = new Vector2(xx, yy);

                MarkPoint(
                    o0InfraredLocate.CALRAREX.Extension.pixelToLocalPosition_AnchorCenter(new Vector2(xx, yy),
                        new Vector2(1, 1), markerParent.GetComponent<RectTransform>().rect));
            }

            lastClickTime = clickTime;
        }
    }

    //记录现有的红外数据
    public void OnRecordInfrared()
    {
        if (currentPointIndex >= 4)
        {
            return;
        }

        // Only the first spot in the infrared buffer is used; with no spot, nothing is marked.
        var center0 = ScreenLocate.Main.infraredSpotBuffer.FirstOrDefault()?.CameraLocation;
        if (center0.HasValue)
        {
            oldPoint = center0.Value;
            var center1 = o0InfraredLocate.CALRAREX.Extension.pixelToLocalPosition_AnchorCenter(center0.Value,
                ScreenLocate.Main.CameraSize, infraredScreenPositioningView.Bg.rectTransform.rect);
            MarkPoint(center1);
        }
    }

    void MarkPoint(Vector2 point)
    {
        //判断point是否在mask范围内
        if (!infraredScreenPositioningView.IsPointInMaskLine(point))
        {
            Debug.Log("不在梯形内部！");
            instructionText.SetTextKey("TipMarkerError");
            return;
        }

        // Markers and points are appended together, so both lists stay the same length and index i
        // matches in each.
        GameObject markerObject = Instantiate(markerPrefab, markerParent);
        markerObject.SetActive(true);
        markerObject.transform.localPosition = point;

        markerObjects.Add(markerObject);
        markedPoints.Add(point);

        UpdateLine();

        currentPointIndex++;

        ShowHintImage(currentPointIndex);

        UpdateInstruction();

        // On the fourth point the corners are checked in marking order; an invalid shape shows a
        // tip and removes that point, leaving three to retry.
        if (currentPointIndex == 4)
        {
            Vector2[] rectangleCorners = new Vector2[]
            {
                markerObjects[0].transform.localPosition,
                markerObjects[1].transform.localPosition,
                markerObjects[2].transform.localPosition,
                markerObjects[3].transform.localPosition,
            }; // 顶点坐标

            bool isValid = infraredScreenPositioningView.IsValidQuadrilateral(rectangleCorners);
            Debug.Log(isValid ? "是有效的四边形" : "不是有效的四边形");
            if (isValid)
            {
                instructionText.SetTextKey("TipMarkComplete");
                bComplete = true;
            }
            else
            {
                PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("TipQuadError"));
                UndoLastPoint();
            }
        }
    }

    void UndoLastPoint()
    {
        if (currentPointIndex > 0) // 确保至少有一个点已被标记
        {
            markedPoints.RemoveAt(markedPoints.Count - 1); // 移除最后一个标记点
            UpdateLine();
            Destroy(markerObjects[markerObjects.Count - 1]); // 销毁Marker对象

            markerObjects.RemoveAt(markerObjects.Count - 1); // 移除Marker对象引用
            currentPointIndex--; // 调整当前点索引

            ShowHintImage(currentPointIndex);
            UpdateInstruction();
        }

        // bComplete is cleared even when nothing was removed, so completion has to be earned again
        // by placing a fourth point.
        bComplete = false;
    }

    public void UndoAllPoints()
    {
        foreach (var marker in markerObjects)
        {
            Destroy(marker);
        }

        markerObjects.Clear();
        markedPoints.Clear(); // 清空点位记录
        UpdateLine();

        currentPointIndex = 0; // 重置当前点计数器

        ShowHintImage(currentPointIndex);
        UpdateInstruction();
        bComplete = false;
    }

    void UpdateLine()
    {
        // The outline updates only while its object is active; points are converted with the
        // marker parent's size and pivot.
        if (line.gameObject.activeSelf)
        {
            var area = markerParent as RectTransform;
            var pivot = area.pivot;
            var areaSize = area.rect.size;
            line.Points = InfraredDemo._ins.ConvertPointsToCoordinates(markedPoints.ToArray(), areaSize, pivot);
        }
    }

    void UpdateInstruction()
    {
        // 更新指示文本
        if (currentPointIndex < 4)
        {
            instructionText.textFormatArgs = new object[]
            {
                TextAutoLanguage2.GetTextByKey(directions[currentPointIndex])
            };
            instructionText.SetTextKey("TipMiddle");
        }
    }

    void ShowHintImage(int index)
    {
        // Shows only the hint at index; an index beyond the array hides them all.
        for (int i = 0; i < hintImages.Length; i++)
        {
            if (i == index)
                hintImages[i].gameObject.SetActive(true);
            else
                hintImages[i].gameObject.SetActive(false);
        }
    }

    public void ShowHintImageParent(bool bShow)
    {
        for (int i = 0; i < hintImages.Length; i++)
        {
            hintImages[i].transform.parent.gameObject.SetActive(bShow);
        }
    }

    void CompletePoint()
    {
        if (!bComplete)
        {
            PopupMgr.ins.ShowTipTop(TextAutoLanguage2.GetTextByKey("Incomplete"));
            return;
        }

        //为了统一四点坐标，设置为相同的顺序, 是为了方便用户，用户以为点击的是间隔或不同的点，实际上是同一个点
        for (int i = 0; i < 4; i++)
        {
            int type = i;
            // Marker i is sent as position 3 - i, so the top-left mark becomes 3 and the
            // bottom-left mark becomes 0.
            int pointIndex = 3 - type; //交换四点,ok
            infraredScreenPositioningView.onManualNewPos(pointIndex, markerObjects[type].transform.localPosition);
        }

        // Called only after all four positions have been handed over.
        infraredScreenPositioningView.onFinishManualToAutomatic();
    }
}
