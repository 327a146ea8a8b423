/*
 * Draws a growing red line behind the object. Start sets up the LineRenderer and seeds the current
 * position so the line has a point from the first frame. Update appends the position each time it
 * has moved at least pointSpacing from the last recorded point, then pushes the whole list to the
 * renderer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 剑光轨迹控制类
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class TrailLine : MonoBehaviour
{
    private LineRenderer lineRenderer;
    public float pointSpacing = 0.1f; // 每个点的间距
    private List<Vector3> points = new List<Vector3>();
    private Vector3 lastPoint;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.startWidth = 0.03f;
        lineRenderer.endWidth = 0.03f;

        //设置材质
        lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
        lineRenderer.startColor = Color.red;
        lineRenderer.endColor = Color.red;
        points.Add(transform.position); //起始添加,否则刚开始闪烁
        lastPoint = transform.position;
    }

    void Update()
    {
        Vector3 currentPosition = transform.position;
        // 只有当位置变化量超过一定阈值时才更新轨迹
        if (Vector3.Distance(currentPosition, lastPoint) >= pointSpacing)
        {
            // 添加新位置到轨迹末尾
            points.Add(currentPosition);
            lastPoint = currentPosition;

            // 更新LineRenderer的顶点位置
            lineRenderer.positionCount = points.Count;
            // Points are never removed, so the array copied here grows with every recorded move.
            lineRenderer.SetPositions(points.ToArray());
        }
    }
}
