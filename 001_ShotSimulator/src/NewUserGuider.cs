/*
 * Runs one step of a guided tutorial overlay. A coroutine started in Start reads config, which
 * must be assigned before Start runs, and lets an onPrepare callback hold it back frame by frame.
 * It then places the hit icon, the pointer and the tip frame, starts the looping hint animations,
 * and only then wires the mask's button to finish the step. Finishing or skipping destroys the
 * overlay and reports to NewUserGuiderManager. The public methods let callers hook per-frame work
 * and change opacity, tip width, sort order and the skip button.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class NewUserGuider : MonoBehaviour
{
    [SerializeField] public HollowOutMask hollowOutMask;            // 镂空蒙板
    [SerializeField] public RectTransform iconPointerHit;           // 挖掘点击图标
    [SerializeField] public RectTransform iconPointer;              // 指向图标
    [SerializeField] public RectTransform frameTip;                 // 提示正文外框
    [NonSerialized] public NewUserGuiderConfig config;              // 配置

    /// <summary>
    /// 动画序列1,用于驱动指向图标的动画
    /// </summary>
    Sequence seq1;
    /// <summary>
    /// 动画序列2,用于驱动挖掘点击图标的动画
    /// </summary>
    Sequence seq2;
    [NonSerialized] public bool customPreparePass = true;           // 自定义执行过程函数,是否跳过当前函数
    [NonSerialized] public bool clickedWillPlayAudioBtn = true;     // 点击镂空处是否播放音效

    public Action action_Update;                                    // 每帧调用
    public Action action_OnDestroy;                                 // 销毁时调用

    private void Start()
    {
        StartCoroutine(ExecuteConfig());
    }

    private void OnDestroy()
    {
        // Both sequences loop forever, so they are killed here; otherwise they would keep tweening
        // after the object is gone.
        if (null != seq1 && seq1.IsActive())
        {
            seq1.Kill();
        }
        if (null != seq2 && seq2.IsActive())
        {
            seq2.Kill();
        }
        action_OnDestroy?.Invoke();
    }

    private void Update()
    {
        action_Update?.Invoke();
    }

    /// <summary>
    /// 执行配置
    /// </summary>
    IEnumerator ExecuteConfig()
    {
        // 指引界面层级应该是最前面
        SetCanvasSortOrder(5);

        // 延迟若干帧执行
        if (config.delayExecute)
        {
            // The do-while yields once on each pass and makes three passes, so setup resumes three
            // frames later.
            int waitFrameCount = 0;
            do
            {
                waitFrameCount++;
                yield return null;
            } while (waitFrameCount < 3);
        }

        // 自定义执行过程函数,是否跳过当前函数
        customPreparePass = true;

        // 执行准备函数,直到外部表明可以跳过
        while (null != config.onPrepare)
        {
            config.onPrepare?.Invoke(this);
            // onPrepare runs once per frame. It can set customPreparePass to false to be called
            // again next frame, or clear config.onPrepare to end the loop.
            if (customPreparePass)
            {
                // 外部表明:跳过当前函数
                break;
            }
            // 外部表明:不跳过当前函数,需要重试
            yield return null;
        }

        // 更新挖掘点击图标位置
        if (config.hitActive)
        {
            // A value of 1 means a UI anchored position, and any other value means a world
            // position. The pointer and the tip frame follow the same rule.
            if (1 == config.hitPosType)
            {
                // 设置 UI 坐标
                iconPointerHit.anchoredPosition = config.hitPos;
            }
            else
            {
                // 设置世界坐标
                iconPointerHit.position = config.hitPos;
            }
        }
        iconPointerHit.gameObject.SetActive(config.hitActive);

        // 更新指向图标
        if (config.pointerActive)
        {
            // This multiplies onto the current rotation, so pointerRotZ adds to whatever Z angle
            // the pointer already has.
            iconPointer.rotation *= Quaternion.AngleAxis(config.pointerRotZ, Vector3.forward);
            if (1 == config.pointerPosType)
            {
                // 设置 UI 坐标
                iconPointer.anchoredPosition = config.pointerPos;
            }
            else
            {
                // 设置世界坐标
                iconPointer.position = config.pointerPos;
            }
        }
        iconPointer.gameObject.SetActive(config.pointerActive);

        // 设置动画
        if (null != seq1 && seq1.IsActive())
        {
            seq1.Kill();
        }
        if (null != seq2 && seq2.IsActive())
        {
            seq2.Kill();
        }
        // The animations start only when both icons are shown, because the pointer moves toward
        // the hit icon.
        if (config.hitActive && config.pointerActive)
        {
            seq1 = DOTween.Sequence();
            // The position is captured after placement, so each loop returns the pointer to its
            // configured spot: wait 1 s, move to the hit icon in 1 s, then move back in 0.5 s.
            var pos1 = iconPointer.position;
            seq1.AppendInterval(1.0f);
            seq1.Append(iconPointer.DOMove(iconPointerHit.position, 1.0f));
            seq1.Append(iconPointer.DOMove(pos1, 0.5f));
            seq1.SetLoops(-1);
            // SetLoops(-1) repeats forever and SetUpdate(true) uses unscaled time, so the hints
            // still animate when timeScale is 0.
            seq1.SetUpdate(true);

            seq2 = DOTween.Sequence();
            var scaleOrign = iconPointerHit.localScale;
            // Pulses the hit icon down to 80% of its starting scale and back, taking 1 s per
            // cycle.
            seq2.Append(iconPointerHit.DOScale(scaleOrign * 0.8f, 0.5f));
            seq2.Append(iconPointerHit.DOScale(scaleOrign * 1.0f, 0.5f));
            seq2.SetLoops(-1);
            seq2.SetUpdate(true);
        }

        // 更新文本描述
        switch (config.frameTipPivot)
        {
            // Each code maps to a tip-frame pivot. An unknown or null code leaves the existing
            // pivot unchanged.
            case "lt":
                frameTip.pivot = new Vector2(0, 1);
                break;
            case "rt":
                frameTip.pivot = new Vector2(1, 1);
                break;
            case "lb":
                frameTip.pivot = new Vector2(0, 0);
                break;
            case "rb":
                frameTip.pivot = new Vector2(1, 0);
                break;
            case "ct":
                frameTip.pivot = new Vector2(0.5f, 0.5f);
                break;
            case "lc":
                frameTip.pivot = new Vector2(0, 0.5f);
                break;
        }
        if (1 == config.frameTipPosType)
        {
            // 设置 UI 坐标
            frameTip.anchoredPosition = config.frameTipPos;
        }
        else
        {
            // 设置世界坐标
            frameTip.position = config.frameTipPos;
        }

        // Text comes first from literal text, then from a language key, then from a default key
        // built from config.key; for example, a key of shop gives new-user-guider_tip_shop.
        if (null != config.frameTipText)
        {
            frameTip.GetComponentInChildren<Text>().text = config.frameTipText;
        }
        else if (null != config.frameTipTextKey)
        {
            frameTip.Find("Text").gameObject.AddComponent<TextAutoLanguage2>().SetTextKey(config.frameTipTextKey);
        }
        else
        {
            // 默认使用 new-user-guider_tip_{s}
            frameTip.Find("Text").gameObject.AddComponent<TextAutoLanguage2>().SetTextKey(
                "new-user-guider_tip_" + config.key);
        }
        // The frame is shown only after its text is set. The click listener is added after all
        // setup, so the step can't advance while the coroutine is still running.
        frameTip.gameObject.SetActive(true);

        // 添加脚本事件
        GetMaskClickedEvent().AddListener(OnClick_ToNext);

        // 指引开始之时调用
        config.onStart?.Invoke(this);
    }

    /// <summary>
    /// 点击跳过按钮
    /// </summary>
    public void OnClick_Skip()
    {
        AudioMgr.ins.PlayBtn();
        // 销毁自己
        Destroy(gameObject);
        // Destroy takes effect at the end of the frame, so this manager call still runs.
        NewUserGuiderManager.ins.OnSkip();
    }

    /// <summary>
    /// 点击屏幕挖空处,继续执行下一个指引
    /// </summary>
    public void OnClick_ToNext()
    {
        if (clickedWillPlayAudioBtn)
        {
            AudioMgr.ins?.PlayBtn();
        }
        // 销毁自己
        Destroy(gameObject);
        // 触发指引结束的消息
        NewUserGuiderManager.ins?.OnClickedDestroyed(config.key);
    }

    /// <summary>
    /// 获取镂空处的当前点击事件实例
    /// </summary>
    public Button.ButtonClickedEvent GetMaskClickedEvent()
    {
        return hollowOutMask.GetComponent<Button>().onClick;
    }

    NewUserGuiderButton _newUserGuiderButton;

    /// <summary>
    /// 获取镂空处的 NewUserGuiderButton 脚本实例,以便外界挂载事件
    /// </summary>
    public NewUserGuiderButton GetNewUserGuiderButton()
    {
        if (null == _newUserGuiderButton)
        {
            // The component is added once and cached, so repeated calls return the same instance.
            _newUserGuiderButton = hollowOutMask.gameObject.AddComponent<NewUserGuiderButton>();
        }
        return _newUserGuiderButton;
    }

    /// <summary>
    /// 设置挖掘点击图标的透明度
    /// </summary>
    public void SetIconPointerHitOpacity(float opacity)
    {
        var img = iconPointerHit.GetComponent<Image>();
        // Color is a struct, so it is copied, its alpha is changed, and it is written back;
        // SetMaskOpacity uses the same pattern.
        var color = img.color;
        color.a = opacity;
        img.color = color;
    }

    /// <summary>
    /// 设置遮罩区域的透明度
    /// </summary>
    public void SetMaskOpacity(float opacity)
    {
        var color = hollowOutMask.color;
        color.a = opacity;
        hollowOutMask.color = color;
    }

    /// <summary>
    /// 设置 Canvas 层级
    /// </summary>
    /// <param name="sortOrder"></param>
    public void SetCanvasSortOrder(int sortOrder)
    {
        transform.GetComponent<Canvas>().sortingOrder = sortOrder;
    }

    /// <summary>
    /// 设置 BtnSkip 是否显示
    /// </summary>
    /// <param name="value"></param>
    public void ActiveBtnSkip(bool value)
    {
        transform.Find("BtnSkip").gameObject.SetActive(value);
    }

    /// <summary>
    /// 固定提示框宽度
    /// </summary>
    public void FixFrameTipWidth(float width)
    {
        // Horizontal fitting is turned off first; otherwise the fitter would overwrite the width
        // set below on the next layout pass.
        frameTip.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        var size = frameTip.sizeDelta;
        size.x = width;
        frameTip.sizeDelta = size;
    }
}
