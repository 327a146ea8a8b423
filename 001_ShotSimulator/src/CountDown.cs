using UnityEngine;

/// <summary>
/// Removes its object once time seconds have passed, as the Hyperspace miss markers do.
/// </summary>
public class CountDown : MonoBehaviour
{
    public float time;

    void Update()
    {
        time -= Time.deltaTime;
        if (time <= 0)
        {
            Destroy(gameObject);
        }
    }
}
