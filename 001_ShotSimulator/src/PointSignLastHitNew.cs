using UnityEngine;

/// <summary>
/// Marks where a player's last arrow struck the target. It hides its children rather than itself,
/// so a new round still finds it.
/// </summary>
public class PointSignLastHitNew : MonoBehaviour
{
    public void Show(Vector3 hitPoint)
    {
        transform.position = hitPoint;
        SetMarkActive(true);
    }

    public void Hide()
    {
        SetMarkActive(false);
    }

    void SetMarkActive(bool active)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }
}
