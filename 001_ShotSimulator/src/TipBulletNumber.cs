/*
 * A tip that destroys itself 3 s of real time after Start, unless auto-delete is off in the
 * inspector or SetDisableAutoDelete turned it off before Start. Remove destroys it at once.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 子弹不足提示管理（可自动删除/外部控制）
/// </summary>
public class TipBulletNumber : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text outText;
    [SerializeField]
    private bool autoDelete = true;

    private bool disableAutoDelete = false;
    private Coroutine deleteCoroutine;

    void Start()
    {
        if (autoDelete && !disableAutoDelete)
            deleteCoroutine = StartCoroutine(AutoDelete());
    }

    private IEnumerator AutoDelete()
    {
        // Real time, so the tip still disappears when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(3.0f);
        Destroy(gameObject);
    }

    /// <summary>
    /// 外部调用接口：立即删除
    /// </summary>
    public void Remove()
    {
        if (deleteCoroutine != null)
        {
            StopCoroutine(deleteCoroutine);
        }

        // 实际删除逻辑
        Destroy(gameObject);
    }

    public void SetOutTipColor(UnityEngine.Color color)
    {
        outText.color = color;
    }

    public void SetDisableAutoDelete(bool disable)
    {
        disableAutoDelete = disable;

        // Disabling after Start stops a countdown that is already running.
        if (disableAutoDelete && deleteCoroutine != null)
        {
            StopCoroutine(deleteCoroutine);
        }
    }
}
