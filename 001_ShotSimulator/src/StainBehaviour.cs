using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Juice stain a fruit leaves on the screen when it reaches the player: it stays 2 s, fades out
/// over 1 s, then removes itself.
/// </summary>
public class StainBehaviour : MonoBehaviour
{
    private const float StayTime = 2f;
    private const float FadeTime = 1f;

    private Image _image;
    private float _time;

    private void Start()
    {
        _image = GetComponent<Image>();
    }

    private void Update()
    {
        _time += Time.deltaTime;
        Color color = _image.color;
        color.a = Mathf.Clamp01(1 - (_time - StayTime) / FadeTime);
        _image.color = color;
        if (_time >= StayTime + FadeTime)
        {
            Destroy(gameObject);
        }
    }
}
