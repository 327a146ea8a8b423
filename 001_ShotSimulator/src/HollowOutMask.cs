/*
 * Draws a tinted overlay over this rect with a rectangular hole cut over a target RectTransform,
 * and can let pointer events fall through that hole. SetTarget, RefreshViewImmediate or the timed
 * auto-update measure the target's bounds in this object's local space and store the two corners.
 * A change to the corners marks the graphic dirty, so OnPopulateMesh rebuilds a frame-shaped mesh
 * from them. Awake must have run before any refresh, since the bounds are measured relative to the
 * cached transform.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 算法:按游戏物体的RectTransform 圈出一块区域,那块区域只有背景而没有蒙板
/// </summary>
public class HollowOutMask : MaskableGraphic, ICanvasRaycastFilter
{
    [SerializeField] RectTransform _target;
    Transform _cacheTrans;
    [SerializeField] public bool autoUpdate = false;
    float _lastAutoUpdateTime = 0;

    // 目标相对于自身的坐标
    Vector3 _targetMin = Vector3.zero;
    /// <summary>
    /// Both corners at zero mean there is no hole, and OnPopulateMesh then draws the plain full
    /// rect.
    /// </summary>
    Vector3 _targetMax = Vector3.zero;

    // 是否允许刷新
    bool _canRefresh = true;

    [SerializeField] public bool isTargetRectCanThrough = true;

    public void SetTarget(RectTransform target)
    {
        _canRefresh = true;
        _target = target;
        _RefreshView();
    }

    public RectTransform GetTarget()
    {
        return _target;
    }

    private void _SetTarget(Vector3 tarMin, Vector3 tarMax)
    {
        // Identical corners return early, so an auto-update tick on a target that hasn't moved
        // does not rebuild the mesh.
        if (tarMin == _targetMin && tarMax == _targetMax)
            return;

        _targetMin = tarMin;
        _targetMax = tarMax;

        SetAllDirty();
    }

    private void _RefreshView()
    {
        // Refreshing is one-shot: the flag is cleared here, and only SetTarget or
        // RefreshViewImmediate set it again, so a repeated call does nothing.
        if (!_canRefresh)
            return;
        _canRefresh = false;

        if (null == _target)
        {
            // 目标被销毁,则复原
            _SetTarget(Vector3.zero, Vector3.zero);
            SetAllDirty();
            return;
        }

        // 获取目标相对于自己的坐标位置
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(_cacheTrans, _target);

        // The bounds are in the cached transform's local space, the same space as
        // rectTransform.rect, so the hole vertices line up with the outer quad.
        _SetTarget(bounds.min, bounds.max);
    }

    public void RefreshViewImmediate()
    {
        _canRefresh = true;
        _RefreshView();
    }

    // 此处要维护一个大的四边形+一个方形空洞(8个顶点)
    /*  0 ------------ 1
        |              |
        |   4 ---- 5   |
        |   |      |   |
        |   7 ---- 6   |
        |              |
        3 ------------ 2  */
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // 没有目标 Rect
        if (_targetMin == Vector3.zero && _targetMax == Vector3.zero)
        {
            base.OnPopulateMesh(vh);
            return;
        }

        vh.Clear();

        UIVertex pVertex = UIVertex.simpleVert;
        pVertex.color = this.color;

        // 大四边形,记得要考虑 UGUI 中的中心点
        Vector2 pPivot = rectTransform.pivot;
        Rect pRect = rectTransform.rect;
        // Example: with width 200 and pivot x 0.5, pX is -100 and pX1 is 100, the rect's left and
        // right edges in local space.
        float pX = -pPivot.x * pRect.width;
        float pY = -pPivot.y * pRect.height;
        float pX1 = (1 - pPivot.x) * pRect.width;
        float pY1 = (1 - pPivot.y) * pRect.height;

        // 0,1,2,3 外框四边形顶点
        pVertex.position = new Vector3(pX, pY1);
        vh.AddVert(pVertex);
        pVertex.position = new Vector3(pX1, pY1);
        vh.AddVert(pVertex);
        pVertex.position = new Vector3(pX1, pY);
        vh.AddVert(pVertex);
        pVertex.position = new Vector3(pX, pY);
        vh.AddVert(pVertex);

        // 4,5,6,7 镂空区域顶点
        pVertex.position = new Vector3(_targetMin.x, _targetMax.y);
        vh.AddVert(pVertex);
        pVertex.position = new Vector3(_targetMax.x, _targetMax.y);
        vh.AddVert(pVertex);
        pVertex.position = new Vector3(_targetMax.x, _targetMin.y);
        vh.AddVert(pVertex);
        pVertex.position = new Vector3(_targetMin.x, _targetMin.y);
        vh.AddVert(pVertex);

        // 绑定三角形
        vh.AddTriangle(4, 0, 1);
        vh.AddTriangle(4, 1, 5);
        vh.AddTriangle(5, 1, 2);
        vh.AddTriangle(5, 2, 6);
        vh.AddTriangle(6, 2, 3);
        vh.AddTriangle(6, 3, 7);
        vh.AddTriangle(7, 3, 0);
        vh.AddTriangle(7, 0, 4);
    }

    bool ICanvasRaycastFilter.IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        if (!isTargetRectCanThrough)
        {
            // Returning true keeps the raycast on this mask; false lets it reach whatever lies
            // under the hole.
            return true;
        }

        // 判断点击的位置是不是在目标 Rect 内,是则允许穿过该遮罩
        if (null == _target)
        {
            return true;
        }
        return !RectTransformUtility.RectangleContainsScreenPoint(_target, screenPos, eventCamera);
    }

    protected override void Awake()
    {
        base.Awake();
        _cacheTrans = GetComponent<RectTransform>();
    }

    void Update()
    {
        // Example: with the last refresh at 1.00 s and the time now 1.25 s, the gap of 0.25
        // exceeds 0.2, so it refreshes. Real time keeps this ticking when timeScale is 0.
        if (autoUpdate && Time.realtimeSinceStartup - _lastAutoUpdateTime > 0.2f)
        {
            _lastAutoUpdateTime = Time.realtimeSinceStartup;
            RefreshViewImmediate();
        }
    }
}
