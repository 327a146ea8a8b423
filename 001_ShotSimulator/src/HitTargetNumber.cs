using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The single-player hit number: HitTargetNumberNew's pop-up, one at a time in the middle of the
/// view.
/// </summary>
public class HitTargetNumber : HitTargetNumberNew
{
    public Text numberText;

    public static void Create(float number)
    {
        // Hits with zero or negative points show no number.
        if (number <= 0)
        {
            return;
        }
        var old = GameObject.Find("HitTargetNumber");
        // Hidden, not destroyed, so its own sequence still destroys it.
        if (old)
        {
            old.SetActive(false);
        }
        var go = GameObject.Instantiate(Resources.Load<GameObject>("Effects/HitTargetNumber"));
        go.name = "HitTargetNumber";
        go.GetComponent<HitTargetNumber>().numberText.text = number.ToString(string.Format("f{0}", CommonConfig.ringsPrecision));
    }
}
