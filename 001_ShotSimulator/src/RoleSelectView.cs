/*
 * Lets two local players pick different roles and then loads the game scene. Role IDs live in
 * GlobalData.localPK_playerRoleIDs, and player 1 starts from the user's avatar ID. The arrow
 * buttons step a player's ID with wraparound, skipping the role the other player holds.
 */
using System.Collections.Generic;
using JCEngineCore.timer;
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel.Example;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class RoleSelectView : ViewBase, MenuBackInterface {
	/// <summary>
	/// Records, per player, whether the arrow buttons are bound, so re-rendering after each click
	/// does not add the listeners again.
	/// </summary>
	private bool[] inited = new bool[2];

	private void Start() {
		PersistenHandler.ins?.menuBackCtr.views.Add(this);

		TopBarView.NeedShowIt(this);

		GlobalData.localPK_playerRoleIDs[0] = LoginMgr.myUserInfo.avatarID;

		RenderPlayer(0);
		RenderPlayer(1);
	}

	private void OnDestroy() {
		PersistenHandler.ins?.menuBackCtr.views.Remove(this);

		TopBarView.DontNeedShowIt(this);
	}

	public bool OnMenuBack() {
		ViewManager<ViewMgr>.Instance.DestroyView<RoleSelectView>();
		return true;
	}

	private void RenderPlayer(int playerIndex) {
		var root = transform.Find("Player" + (playerIndex + 1));
		var roleId = GlobalData.localPK_playerRoleIDs[playerIndex];

		if (!inited[playerIndex]) {
			inited[playerIndex] = true;

			var btnLeft = root.Find("Left").GetComponent<Button>();
			btnLeft.onClick.AddListener(() => {
				AudioMgr.ins.PlayBtn();

				NextRole(playerIndex, -1);
				RenderPlayer(playerIndex);
			});
			var btnRight = root.Find("Right").GetComponent<Button>();
			btnRight.onClick.AddListener(() => {
				AudioMgr.ins.PlayBtn();

				NextRole(playerIndex, 1);
				RenderPlayer(playerIndex);
			});
		}

		var roleName = RoleMgr.GetRoleInfo(roleId, root.Find("AvatarParent/Avatar").GetComponent<Image>());
		TextEllipsis.SetTextWithEllipsis(root.Find("Name").GetComponent<Text>(), roleName);
	}

	/// <summary>
	/// Wraps within 1 to roleCount. With roleCount 5, stepping 1 by -1 gives 0, which wraps to 5;
	/// if the other player holds 5, the recursive call steps again to 4.
	/// </summary>
	private void NextRole(int playerIndex, int variety) {
		GlobalData.localPK_playerRoleIDs[playerIndex] += variety;
		if (GlobalData.localPK_playerRoleIDs[playerIndex] < 1) {
			GlobalData.localPK_playerRoleIDs[playerIndex] = RoleMgr.roleCount;
		}
		else if (GlobalData.localPK_playerRoleIDs[playerIndex] > RoleMgr.roleCount) {
			GlobalData.localPK_playerRoleIDs[playerIndex] = 1;
		}

		// 保证不重复
		if (GlobalData.localPK_playerRoleIDs[playerIndex] == GlobalData.localPK_playerRoleIDs[1 - playerIndex]) {
			NextRole(playerIndex, variety);
		}
	}

	public void back() {
		AudioMgr.ins.PlayBtn();
		ViewManager<ViewMgr>.Instance.DestroyView<RoleSelectView>();
	}

	public void StartGame() {
		AudioMgr.ins.PlayBtn();

		// Judgment type 1 always runs as game type 2 in the Game scene; every other type loads
		// GameChallenge.
		if (GameMgr.judgmentGameType == 1) {
			GlobalData.pkMatchType = GlobalDataTemp.pkMatchType;
			GameMgr.gameType = 2;
			SceneManager.LoadScene("Game");
		}
		else {
			int gameType = GameMgr.judgmentGameType;
			// For local PK, types 3, 4 and 5 become 6, 7 and 8; other types pass through
			// unchanged.
			if (GlobalDataTemp.pkMatchType == PKMatchType.LocalPK) {
				if (GameMgr.judgmentGameType == 3) {
					gameType = 6;
				}
				else if (GameMgr.judgmentGameType == 4) {
					gameType = 7;
				}
				else if (GameMgr.judgmentGameType == 5) {
					gameType = 8;
				}
			}
			GlobalData.pkMatchType = GlobalDataTemp.pkMatchType;
			GameMgr.gameType = gameType;
			SceneManager.LoadScene("GameChallenge");
		}
	}
}
