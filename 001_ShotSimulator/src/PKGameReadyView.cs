/*
 * Plays the intro before each turn of a PK match. It hides the bow, shows the current player's
 * avatar and name, can pop up a round banner, fades a mask in and out, then shrinks the panel and
 * destroys itself. The static ins keeps only one instance: a newer view marks the older one as
 * discarded, so the older one's OnDestroy skips restoring the bow. GlobalData.pkMatchType selects
 * local or online game-mode data. InitPKGameMode has to run before rendering and animation because
 * both read the cast mode it stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PKGameReadyView : MonoBehaviour
{
	private PKGameMode pKGameMode;
	private PKGameMode_OnlinePK pKGameMode_OnlinePK;
	public bool showRound = false; //是否显示第N回合
	private bool isDiscarded;
	private static PKGameReadyView ins;
	private void Start()
	{
		if (ins)
		{
			ins.isDiscarded = true;
			Destroy(ins.gameObject);
		}
		ins = this;

		FindObjectOfType<ArmBow>().Hide();

		InitPKGameMode();
		RenderPlayerInfo();
		RunAnimation();
	}

	void OnDestroy()
	{
		if (ins == this) {
			ins = null;
		}
		// A discarded view returns here, so the view that replaced it, not this one, decides when
		// the bow is shown again and bow readiness is unbanned.
		if (isDiscarded) { return; }

		if (ArmBow.ins)
		{
			ArmBow.ins.Show();
		}
		if (GameMgr.ins)
		{
			GameMgr.ins.gameMode.UnbanBowReady();
		}
	}
	private void InitPKGameMode()
	{
		if (GlobalData.pkMatchType == PKMatchType.LocalPK)
		{
			pKGameMode = (PKGameMode)GameMgr.ins.gameMode;
		}
		else if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
		{
			pKGameMode_OnlinePK = (PKGameMode_OnlinePK)GameMgr.ins.gameMode;
		}
	}

	private void RenderPlayerInfo()
	{
		if (GlobalData.pkMatchType == PKMatchType.LocalPK)
		{
			// 局部设备pk
			string name = RoleMgr.GetRoleInfo(PKGameMode.playerRoleIDs[pKGameMode.currentPlayerIndex], transform.Find("Panel/Avatar/Sprite").GetComponent<Image>(), this);
			transform.Find("Panel/Name").GetComponent<Text>().text = name;
		} else if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
		{
			// 线上pk
			int index = pKGameMode_OnlinePK.gameLogic.currentPlayerIndex;
			int avatarID = GlobalData.matchPlayerInfos[index].avatarID;
			string avatarUrl = GlobalData.matchPlayerInfos[index].avatarUrl;
			string nickname = GlobalData.matchPlayerInfos[index].nickname;
			RoleMgr.SetAvatarToImage(transform.Find("Panel/Avatar/Sprite").GetComponent<Image>(), this, avatarID, avatarUrl);
			transform.Find("Panel/Name").GetComponent<Text>().text = nickname;
		}
	}

	private void RunAnimation()
	{
		int roundNum = 0;
		int showRoundValue = 0;
		Action updateShowRoundValueFunc = null;
		if (GlobalData.pkMatchType == PKMatchType.LocalPK)
		{
			roundNum = pKGameMode.round;
			showRoundValue = pKGameMode.showRoundValue;
			updateShowRoundValueFunc = () => { pKGameMode.showRoundValue = roundNum; };
		}
		else if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
		{
			roundNum = pKGameMode_OnlinePK.gameLogic.round;
			showRoundValue = pKGameMode_OnlinePK.gameDisplay.showRoundValueOnReadyView;
			updateShowRoundValueFunc = () => { pKGameMode_OnlinePK.gameDisplay.showRoundValueOnReadyView = roundNum; };
		}
		else
		{
			throw new Exception("pkMatchType Error");
		}

		Image mask = transform.Find("Mask").GetComponent<Image>();
		Transform panel = transform.Find("Panel");
		TextAutoLanguage round = transform.Find("Round").GetComponent<TextAutoLanguage>();
		Sequence seq = DOTween.Sequence();

		// The round banner plays only when the round has moved past the last value shown. For
		// example, round 3 with showRoundValue 2 plays it once and records 3, so a later view in
		// the same round skips it.
		if (showRoundValue < roundNum)
		{
			// The shown value is recorded at once, before the tween starts, so the round counts as
			// shown even if this view is destroyed early.
			if (updateShowRoundValueFunc != null) { updateShowRoundValueFunc(); }
			seq.AppendCallback(delegate
			{
				round.textFormatArgs = new string[] { roundNum.ToString() };
				round.transform.localScale = new Vector3(0, 0, 0);
				round.gameObject.SetActive(true);
			});
			seq.Append(round.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.6f));
			seq.Append(round.transform.DOScale(new Vector3(1f, 1f, 1f), 0.6f));
			seq.Append(round.transform.GetComponent<Text>().DOFade(0f, 0.3f));
		}

		seq.AppendCallback(delegate
		{
			mask.gameObject.SetActive(true);
		});
		seq.Append(mask.DOFade(1, 0.5f));
		seq.AppendCallback(delegate
		{
			panel.gameObject.SetActive(true);
		});
		seq.Append(mask.DOFade(0, 1f));
		seq.AppendInterval(1f);
		seq.Append(panel.DOScaleX(0f, 0.4f));
		seq.AppendCallback(delegate
		{
			Destroy(gameObject);
		});
	}
}
