using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short messages drawn above every scene: tips in the middle of the screen, tips at the top, and
/// the PK invite notice. It lives across scenes on its own canvas.
/// </summary>
public class PopupMgr : MonoBehaviour
{
    private static PopupMgr _ins;

    public static PopupMgr ins
    {
        get
        {
            if (!_ins)
            {
                GameObject go = new GameObject(nameof(PopupMgr), typeof(RectTransform));
                Canvas canvas = go.AddComponent<Canvas>();
                canvas.sortingOrder = 1000;
                DontDestroyOnLoad(go);
                _ins = go.AddComponent<PopupMgr>();
            }
            return _ins;
        }
    }

    /// <summary>
    /// A tip in the middle of the screen for 2 s.
    /// </summary>
    public void ShowTip(string text)
    {
        CreateTip(text, new Vector2(0.5f, 0.5f), false, 2f);
    }

    /// <summary>
    /// A tip at the top of the screen for 3 s; the caller may add a click to it or destroy it.
    /// </summary>
    public GameObject ShowTipTop(string text)
    {
        return CreateTip(text, new Vector2(0.5f, 0.9f), false, 3f);
    }

    /// <summary>
    /// A tip on a dark backing, for news that must not be missed, for 3 s.
    /// </summary>
    public void ShowBGTip(string text)
    {
        CreateTip(text, new Vector2(0.5f, 0.5f), true, 3f);
    }

    public void ClearAllTip()
    {
        foreach (Transform child in transform)
        {
            if (child.name == "Tip")
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// The invite of another player: agree and reject answer it; autoDestroy runs when it times
    /// out unanswered.
    /// </summary>
    public void ShowPKInviteNotice(int avatarID, string avatarUrl, string nickname, string text, Action agree, Action reject, Action autoDestroy)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Views/PKInviteNotice"), transform);
        PKInviteNotice notice = go.GetComponent<PKInviteNotice>();
        notice.eventOnAgree = agree;
        notice.eventOnReject = reject;
        notice.eventOnAutoDestroy = autoDestroy;
        notice.SetAvatarSprite(avatarID, avatarUrl);
        notice.SetNameText(nickname);
        notice.SetTipText(text);
    }

    private GameObject CreateTip(string text, Vector2 anchor, bool background, float lifeTime)
    {
        GameObject tip = new GameObject("Tip", typeof(RectTransform));
        RectTransform rect = (RectTransform)tip.transform;
        rect.SetParent(transform, false);
        rect.anchorMin = anchor;
        rect.anchorMax = anchor;
        rect.sizeDelta = new Vector2(800, 80);
        if (background)
        {
            tip.AddComponent<Image>().color = new Color(0, 0, 0, 0.7f);
        }
        GameObject label = new GameObject("Text", typeof(RectTransform));
        label.transform.SetParent(rect, false);
        VelnoVel.RectTransformUtils.MakeRectTransformFullScreen((RectTransform)label.transform);
        Text uiText = label.AddComponent<Text>();
        uiText.text = text;
        uiText.alignment = TextAnchor.MiddleCenter;
        uiText.fontSize = 32;
        uiText.color = Color.white;
        Destroy(tip, lifeTime);
        return tip;
    }
}
