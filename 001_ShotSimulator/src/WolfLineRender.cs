/*
 * Debug line for a wolf: point 0 follows this transform every frame, and point 1 is the grid cell
 * set by AreaMatrix.Occupy. Needs a LineRenderer with at least two positions.
 */
using UnityEngine;

public class WolfLineRender : MonoBehaviour
{
    LineRenderer lineRenderer;
    void Awake () {
        lineRenderer = GetComponent<LineRenderer>();
    }
    void Update()
    {
        Vector3 forward = transform.position;
        lineRenderer.SetPosition(0, forward);
    }

    public void SetDestination(Vector3 des)
    {
        lineRenderer.SetPosition(1,des);
    }
}
