/*
 * Plays the challenge-mode intro before a turn: the current player's avatar and name, a mask fade,
 * then the panel shrinks and the object destroys itself. Awake registers a game-pause locker and
 * OnDestroy removes it, so the locker lasts exactly as long as the view. SetUpdate(true) makes the
 * sequence ignore Time.timeScale, so it still plays when time is scaled to zero. A newer instance
 * discards the older one, which then skips setup and the bow restore.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PKGameReadyView_Challenge : MonoBehaviour
{

	private GameMode gameMode;

	[NonSerialized] public int currentPlayerIndex; // 当前是第几个玩家的挑战

	private bool isDiscarded;
	private static PKGameReadyView_Challenge ins;
	private void Awake() {
		if (ins)
		{
			ins.isDiscarded = true;
			Destroy(ins.gameObject);
		}
		ins = this;

		GameMgr.ins.addLockerForGamePause(this);
	}

	private void Start()
	{
		// A newer view's Awake may already have discarded this one, so no rendering or animation
		// starts.
		if (isDiscarded) { return; }

		gameMode = GameMgr.ins.gameMode;

		FindObjectOfType<ArmBow>().Hide();

		RenderPlayerInfo();
		RunAnimation();
	}
	private void RenderPlayerInfo()
	{
		if (GlobalData.pkMatchType == PKMatchType.LocalPK)
		{
			int playIndex = ((ChallengeGameModeLocalPK)gameMode).GetCurrentPlayIndex();


			// 局部设备pk
			string name = RoleMgr.GetRoleInfo(GlobalData.localPK_playerRoleIDs[playIndex], transform.Find("Panel/Avatar/Sprite").GetComponent<Image>(), this);
			transform.Find("Panel/Name").GetComponent<Text>().text = name;
		} else if (GlobalData.pkMatchType == PKMatchType.OnlinePK)
		{
			int playIndex = ((ChallengeGameModeLocalPK)gameMode).GetCurrentPlayIndex();

			// 线上pk
			int index = playIndex;
			int avatarID = GlobalData.matchPlayerInfos[index].avatarID;
			string avatarUrl = GlobalData.matchPlayerInfos[index].avatarUrl;
			string nickname = GlobalData.matchPlayerInfos[index].nickname;
			RoleMgr.SetAvatarToImage(transform.Find("Panel/Avatar/Sprite").GetComponent<Image>(), this, avatarID, avatarUrl);
			transform.Find("Panel/Name").GetComponent<Text>().text = nickname;
		}
	}

	private void RunAnimation()
	{
		Image mask = transform.Find("Mask").GetComponent<Image>();
		Transform panel = transform.Find("Panel");
		Sequence seq = DOTween.Sequence();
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
		seq.SetUpdate(true);
	}

	void OnDestroy()
	{
		if (ins == this) {
			ins = null;
		}

		// The locker is removed before the discarded check, so a replaced view never leaves its
		// lock behind.
		if (GameMgr.ins)
		{
			GameMgr.ins.removeLockerForGamePause(this);
		}
		
		if (isDiscarded) { return; }

		if (ArmBow.ins)
		{
			ArmBow.ins.Show();
		}

		gameMode.UnbanBowReady();
	}

}
