using UnityEngine;

/// <summary>
/// Generate ball on user clicks.
/// </summary>
public class BallGenerator : MonoBehaviour
{
    /// <summary>
    /// Ball GameObject
    /// </summary>
    public GameObject ball;

    private void Start()
    {
    }

    private void Update()
    {
        // Acts on the frame the left button goes down, not while it is held.
        if (Input.GetMouseButtonDown(0))
        {
            // Create ray from current mouse position
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // NameToLayer returns -1 when no layer named Ball exists.
            Debug.Log(LayerMask.NameToLayer("Ball"));
            // Hits count only within 10 units of the camera; Camera.main needs a camera tagged
            // MainCamera.
            if (Physics.Raycast(ray, out RaycastHit hit, 10f))
            {
                Debug.Log(hit.transform.name);
            }
        }
    }
}
