using System.Collections.Generic;
using System.Linq;
using InfraredManager;
using o0InfraredLocate.CALRAREX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manual screen positioning: the camera's picture is the background, and the user puts the
/// screen's four corners on it by marking them (PointMarker, BtnRecordInfrared) or dragging the
/// corner handles. Corners are kept in the background's local coordinates, in the order
/// left-bottom, right-bottom, right-top, left-top. Finishing hands them to the screen locating
/// as the manual screen.
/// </summary>
public class InfraredScreenPositioningView : MonoBehaviour
{
    /// <summary>Shows the camera picture; its rect is the frame of the corners.</summary>
    public RawImage Bg;
    /// <summary>Outline through the corners.</summary>
    [SerializeField] private CALRAREX.LineGenerator screenLine;
    /// <summary>Area the corners must lie in; the whole background while it has no points.</summary>
    [SerializeField] private CALRAREX.LineGenerator maskLine;
    /// <summary>Corner handles, in corner order.</summary>
    [SerializeField] private List<RectTransform> cornerPoints = new List<RectTransform>();
    /// <summary>Opened from a debug tool: closing returns there, not to the infrared guide.</summary>
    public bool enterFromInfraredDemo;
    public bool enterFromCalrarexWebCamera;

    private readonly Vector2[] corners = new Vector2[4];

    void Start()
    {
        var screenLocate = InfraredCameraHelper.GetInstance().getScreenLocate();
        if (screenLocate && screenLocate.getUVCTexture)
        {
            Bg.texture = InfraredCameraHelper.GetInstance().EnterScreenLocateManual();
        }
        foreach (var handle in GetComponentsInChildren<DraggablePolygonPoint>())
        {
            handle.OnDragEvent.AddListener(onManualNewPos);
        }
        if (ScreenLocate.quadUnityVectorList.Count == 4)
            SyncScreenPosition();
        else
            onReset();
    }

    void OnDestroy()
    {
        // Leaving without finishing ends the manual mode with no new screen.
        var screenLocate = InfraredCameraHelper.GetInstance().getScreenLocate();
        if (screenLocate && screenLocate.IsScreenLocateManualDoing())
        {
            screenLocate.QuitScreenLocateManual(null);
        }
    }

    /// <summary>
    /// Takes the corners from the handles and redraws the outline.
    /// </summary>
    public void SetLinePos()
    {
        for (int i = 0; i < cornerPoints.Count && i < corners.Length; i++)
        {
            corners[i] = cornerPoints[i].localPosition;
        }
        var rect = screenLine.rectTransform.rect;
        screenLine.Points = corners.Select(c => new Vector2((c.x - rect.center.x) / (rect.width / 2), (c.y - rect.center.y) / (rect.height / 2))).ToArray();
    }

    /// <summary>
    /// Moves corner index (0 left-bottom, 1 right-bottom, 2 right-top, 3 left-top) to a local
    /// position of the background.
    /// </summary>
    public void onManualNewPos(int index, Vector3 position)
    {
        corners[index] = position;
        if (index < cornerPoints.Count)
        {
            cornerPoints[index].localPosition = position;
        }
        SetLinePos();
    }

    public bool IsPointInMaskLine(Vector2 point)
    {
        var rect = maskLine.rectTransform.rect;
        var polygon = maskLine.Points.Select(p => rect.center + Vector2.Scale(p, rect.size / 2)).ToArray();
        if (polygon.Length < 3)
        {
            return Bg.rectTransform.rect.Contains(point);
        }
        // Even-odd rule: a ray to the right of the point crosses the outline an odd number of
        // times when the point is inside.
        bool inside = false;
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            if ((polygon[i].y > point.y) != (polygon[j].y > point.y)
                && point.x < (polygon[j].x - polygon[i].x) * (point.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>
    /// Four corners in order around the quad make a valid screen when they form a convex
    /// quadrilateral covering at least a hundredth of the background.
    /// </summary>
    public bool IsValidQuadrilateral(Vector2[] quadCorners)
    {
        if (quadCorners == null || quadCorners.Length != 4) return false;
        var quad = new zaldarel.Geometry2D.Float.Quadrilateral(quadCorners.Select(c => new zaldarel.Geometry2D.Float.Vector(c.x, c.y)));
        var rect = Bg.rectTransform.rect;
        return quad.IsConvex && quad.Area >= rect.width * rect.height / 100;
    }

    /// <summary>
    /// Puts the corners on the located screen (ScreenLocate.quadUnityVectorList, 0..1 of the
    /// camera picture in the order left-bottom, right-bottom, left-top, right-top).
    /// </summary>
    public void SyncScreenPosition()
    {
        var list = ScreenLocate.quadUnityVectorList;
        if (list.Count != 4) return;
        var rect = Bg.rectTransform.rect;
        int[] order = { 0, 1, 3, 2 };
        for (int i = 0; i < 4; i++)
        {
            onManualNewPos(i, list[order[i]].pixelToLocalPosition_AnchorCenter(Vector2.one, rect));
        }
    }

    /// <summary>
    /// Puts the corners on the corners of the background.
    /// </summary>
    public void onReset()
    {
        var rect = Bg.rectTransform.rect;
        onManualNewPos(0, new Vector2(rect.xMin, rect.yMin));
        onManualNewPos(1, new Vector2(rect.xMax, rect.yMin));
        onManualNewPos(2, new Vector2(rect.xMax, rect.yMax));
        onManualNewPos(3, new Vector2(rect.xMin, rect.yMax));
    }

    /// <summary>
    /// Hands the corners, as 0..1 of the camera picture, to the screen locating as the manual
    /// screen, makes it the screen in use, stores it, and closes the view.
    /// </summary>
    public void onFinishManualToAutomatic()
    {
        var rect = Bg.rectTransform.rect;
        var points = corners.Select(c => c.localPositionToPixel_AnchorCenter(Vector2.one, rect)).ToList();
        var helper = InfraredCameraHelper.GetInstance();
        helper.QuitScreenLocateManual(points);
        ScreenLocate.Main.SelectScreenAfterLocate(ScreenLocate.ScreenIdentificationTag.Manual);
        ScreenLocate.Main.UpdateQuadUnityVectorList();
        helper.InvokeOnUVCPosUpdate(ScreenLocate.quadUnityVectorList);

        if (enterFromCalrarexWebCamera)
        {
            Destroy(gameObject);
        }
        else
        {
            ViewManager2.HideView(ViewManager2.Path_InfraredScreenPositioningView);
        }
        if (!enterFromInfraredDemo && !enterFromCalrarexWebCamera)
        {
            ViewManager2.ShowView(ViewManager2.Path_InfraredView);
        }
    }
}
