/*
 * An invite popup that slides its item right by its own width over 0.6 s, waits 10 s, then
 * destroys itself; the yes and no buttons also destroy it. The popup reports agree, reject or
 * auto-destroy. OnDestroy raises auto-destroy only when neither button ran first. The tween runs
 * on unscaled time, so a paused game does not hold the popup open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PKInviteNotice : MonoBehaviour
{
	private Transform item;
	private RectTransform itemRTF;
	private bool hasDoneDestroy;

	public System.Action eventOnAgree;
	public System.Action eventOnReject;
	public System.Action eventOnAutoDestroy;

	void Awake()
	{
		this.item = this.transform.Find("Item");
		this.itemRTF = this.item.GetComponent<RectTransform>();
		this.item.Find("BtnYes").GetComponent<Button>().onClick.AddListener(() =>
		{
			AudioMgr.ins.PlayBtn();
			agree();
		});
		this.item.Find("BtnNo").GetComponent<Button>().onClick.AddListener(() =>
		{
			AudioMgr.ins.PlayBtn();
			reject();
		});
		Sequence s = DOTween.Sequence();
		float targetX = this.itemRTF.anchoredPosition.x + this.itemRTF.rect.width;
		s.Append(this.itemRTF.DOAnchorPosX(targetX, 0.6f));
		s.AppendInterval(10f);
		s.AppendCallback(() =>
		{
			// A button may already have destroyed the object during the 10 s wait.
			if (this && this.gameObject)
			{
				GameObject.Destroy(this.gameObject);
			}
		});
		s.SetUpdate(true);
	}

	void OnDestroy()
	{
		if (!this.hasDoneDestroy)
		{
			this.eventOnAutoDestroy?.Invoke();
		}
	}

	void agree()
	{
		// The flag is set before Destroy so OnDestroy does not also report an auto-destroy.
		this.hasDoneDestroy = true;
		if (this && this.gameObject)
		{
			GameObject.Destroy(this.gameObject);
		}
		this.eventOnAgree?.Invoke();
	}

	void reject()
	{
		this.hasDoneDestroy = true;
		if (this && this.gameObject)
		{
			GameObject.Destroy(this.gameObject);
		}
		this.eventOnReject?.Invoke();
	}

	public void SetAvatarSprite(int avatarID, string avatarUrl)
	{
		RoleMgr.SetAvatarToImage(this.item.Find("Avatar/Sprite").GetComponent<Image>(), avatarID, avatarUrl);
	}

	public void SetNameText(string text)
	{
		this.item.Find("Name").GetComponent<Text>().text = text;
	}

	public void SetTipText(string text)
	{
		Text tip = this.item.Find("Tip").GetComponent<Text>();
		tip.text = text;
		// Japanese tip text gets font size 17; other languages keep the prefab's size.
		if (TextAutoLanguage2.GetLanguage() == LanguageEnum.Japan)
		{
			tip.fontSize = 17;
		}
	}
}
