// Stand-in for the "Reporter" in-game log viewer asset (global namespace): keeps the frame rate it shows, fps,
// as frames per real second, measured over every half second.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public float fps;

    private float windowStart;
    private int frames;

    private void Start()
    {
        windowStart = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        frames++;
        float elapsed = Time.realtimeSinceStartup - windowStart;
        if (elapsed < 0.5f) return;
        fps = frames / elapsed;
        frames = 0;
        windowStart += elapsed;
    }
}
