using UnityEngine;

/// <summary>
/// The small close-up of the target in the game HUD. It hides as soon as it wakes and shows once
/// the game gives the target its distance; the HUD button flips it.
/// </summary>
public class TargetView : MonoBehaviour
{
    public static TargetView ins;

    void Awake()
    {
        ins = this;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public void ReverseActive()
    {
        Show(!gameObject.activeSelf);
    }
}
