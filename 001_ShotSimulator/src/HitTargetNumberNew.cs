/*
 * Shows a floating score number for a hit. Create spawns the per-player prefab
 * Effects/HitTargetNumber plus the player id under GameCanvas, on the left for player 0 and on the
 * right for player 1, and formats the score with CommonConfig.ringsPrecision decimals. Start then
 * plays a pop, hold and fade sequence that ends by destroying the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class HitTargetNumberNew : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        DoText();
    }

    void DoText()
    {
        RectTransform rt = GetComponentInChildren<Text>().rectTransform;

        // Scale pops from zero to 3.3 times the prefab's scale in 0.1 s, returns in 0.1 s, holds 1
        // s, fades over 0.23 s, then the object is destroyed; e.g. scale 1 goes 0, 3.3, 1.
        Sequence seq = DOTween.Sequence();//新建全局动画
        var ratio = 3.3f;
        var targetScale= rt.localScale.x * ratio;
        // Read before the scale is zeroed on the next line, which would otherwise lose the target
        // values.
        var originScale = rt.localScale.x;
        
        rt.localScale = Vector3.zero;
        seq.Append(rt.DOScale(new Vector3(targetScale, targetScale, 0), 0.1f));

        seq.Append(rt.DOScale(new Vector3(originScale, originScale, 0), 0.1f));

        seq.AppendInterval(1f);

        seq.Append(rt.GetComponent<Text>().DOFade(0, 0.23f));

        seq.AppendCallback(() =>
        {
            Destroy(this.gameObject);
        });
    }

    public static void Create(float number, int pid)
    {
        // Scores of zero or less show nothing.
        if (number <= 0)
        {
            return;
        }
        var name = "HitTargetNumber" + pid;
        var oe = GameObject.Find(name);
        // An earlier number for the same player is hidden, and the new one takes the same name.
        if (oe && oe.gameObject)
        {
            oe.SetActive(false);
        }
        var numberCanves = GameObject.Find("GameCanvas");
        var hitTargetNumberGo = GameObject.Instantiate(Resources.Load<GameObject>("Effects/" +  name), Vector3.zero, Quaternion.identity, numberCanves.transform);
        hitTargetNumberGo.name = name;
        hitTargetNumberGo.transform.localPosition = new Vector3(-320, 80, 0);
        if (pid == 1)
        {
            hitTargetNumberGo.transform.localPosition = new Vector3(320, 80, 0);
        }

        // The format string is f plus the precision, e.g. precision 1 gives f1 and a score of 10
        // shows as 10.0.
        hitTargetNumberGo.GetComponentInChildren<Text>().text = number.ToString(string.Format("f{0}", CommonConfig.ringsPrecision));
    }
}
