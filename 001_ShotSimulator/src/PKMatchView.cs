/*
 * Runs the PK matchmaking screen. Two tabs switch between random matching (index 0) and friend PK
 * (index 1). The chosen tab index decides the opponent head background, whether the match button
 * can be pressed and what the second player slot shows. Awake wires up the tabs, the match button
 * and the hidden friend picker before Start renders the local user as player 1 and selects the
 * random tab. The friend picker fetches the friend list from the server and stores the chosen
 * friend in selectedFriendInfo, which the match button then hands to the matching view as the
 * invite target.
 */
using System;
using System.Collections.Generic;
using JCEngineCore;
using JCEngineCore.timer;
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel.Example;
using Newtonsoft.Json.Linq;

public class PKMatchView : ViewBase, MenuBackInterface {
	[SerializeField] private Sprite[] matchHeadBGList;
	[SerializeField] private GameObject randomObj;
	[SerializeField] private GameObject friendObj;
	[SerializeField] private GameObject boxRightObj;
	[SerializeField] private GameObject btnMatchObj;
	[SerializeField] private Sprite[] btnMatchTextures;

	private Button[] btnTabs = new Button[] {
		null,
		null
	};
	/// <summary>
	/// Index of the active tab in btnTabs. It also indexes matchHeadBGList, so that array needs at
	/// least two sprites.
	/// </summary>
	private int curBtnTabIndex;
	private GameObject friendSelectView;
	/// <summary>
	/// Friend picked in the friend list. It stays set across tab switches, so returning to the
	/// friend tab shows the same friend again.
	/// </summary>
	private MatchPlayerInfo selectedFriendInfo;

	/// <summary>
	/// The tab buttons must be resolved here, because Start calls SetBtnTabSelected, which reads
	/// btnTabs.
	/// </summary>
	void Awake() {
		InitBtnTabs();
		Init();
		InitFriendSelectView();
	}

	void Start() {
		PersistenHandler.ins?.menuBackCtr.views.Add(this);
		TopBarView.NeedShowIt(this);

		var nickname = LoginMgr.myUserInfo.nickname;

		RenderPlayerInfo(1, LoginMgr.myUserInfo.avatarID, LoginMgr.myUserInfo.avatarUrl, nickname, true);

		SetBtnTabSelected(btnTabs[0]);
	}

	void OnDestroy() {
		PersistenHandler.ins?.menuBackCtr.views.Remove(this);
		TopBarView.DontNeedShowIt(this);
	}

	public bool OnMenuBack() {
		ViewManager<ViewMgr>.Instance.DestroyView<PKMatchView>();
		return true;
	}

	private void InitBtnTabs() {
		btnTabs[0] = randomObj.GetComponent<Button>();
		btnTabs[1] = friendObj.GetComponent<Button>();

		for (var i = 0; i < btnTabs.Length; i++) {
			// Copied into a loop-local variable so each click handler captures its own button
			// rather than a shared loop index.
			var btnTab = btnTabs[i];

			btnTab.onClick.AddListener(() => {
				AudioMgr.ins.PlayBtn();

				var lightMask = btnTab.transform.Find("LightMask").gameObject;

				// An active LightMask marks the current tab, so clicking the current tab again
				// does nothing.
				if (lightMask.activeSelf) {
					// 已经进入了这个Tab
				}
				else {
					// 未进入
					// 改变外观
					SetBtnTabSelected(btnTab);
				}
			});
		}
	}

	/// <summary>
	/// Lights only the clicked tab's LightMask, then takes the tab index from its position in
	/// btnTabs (random 0, friend 1) and refreshes the widgets that depend on it.
	/// </summary>
	private void SetBtnTabSelected(Button btn) {
		foreach (var btnTab in btnTabs) {
			var lightMask = btnTab.transform.Find("LightMask").gameObject;

			lightMask.SetActive(btnTab == btn);
		}

		var btnIndex = Array.IndexOf(btnTabs, btn);

		HandleBtnTabSelectedLogic(btnIndex);
	}

	private void HandleBtnTabSelectedLogic(int btnIndex) {
		curBtnTabIndex = btnIndex;

		// 改变头像背景图片
		RefreshMatchHeadBG();

		RefreshBtnMatch();

		RefreshOtherPlayerInfoRender();
	}

	private void Init() {
		var btnMatch = btnMatchObj.GetComponent<Button>();

		btnMatch.onClick.AddListener(() => {
			AudioMgr.ins.PlayBtn();
			
			GlobalData.pkMatchType = GlobalDataTemp.pkMatchType; // 这个是当前点击的，会成为后续的数据。
			GlobalData.matchGameType = GlobalDataTemp.matchGameType;
			// In the friend tab, selectedFriendInfo is non-null here, because RefreshBtnMatch
			// keeps the button non-interactable until a friend is chosen. A rejected invite
			// destroys the matching view.
			var pkMatchingView = PKMatchingView.Create();
			if (curBtnTabIndex == 1) {
				pkMatchingView.targetInvitePlayerID = selectedFriendInfo.playerID;
				pkMatchingView.isFriendPKInviter = true;
				pkMatchingView.eventOnRejectPKInvite += () => {
					Destroy(pkMatchingView.gameObject);
				};
			}
		});
		
		// Tapping the opponent head opens the friend picker. RefreshMatchHeadBG enables this
		// button only in the friend tab.
		var player2BtnBg = boxRightObj.transform.Find("Player2/MatchHeadBG").GetComponent<Button>();
		
		player2BtnBg.onClick.AddListener(() => {
			AudioMgr.ins.PlayBtn();
			
			// 打开好友选择界面
			EnterFriendSelectView();
		});
	}

	// 改变头像背景图片
	private void RefreshMatchHeadBG() {
		var matchHeadBGLoader = boxRightObj.transform.Find("Player2/MatchHeadBG").GetComponent<Image>();
		matchHeadBGLoader.sprite = matchHeadBGList[curBtnTabIndex];
		// 只有好友匹配才能点
		matchHeadBGLoader.GetComponent<Button>().enabled = curBtnTabIndex == 1;
	}

	/// <summary>
	/// Random matching can start at once, while friend PK stays locked until a friend is selected.
	/// </summary>
	private void RefreshBtnMatch() {
		var btnMatch = btnMatchObj.GetComponent<Button>();

		if (curBtnTabIndex == 0) {
			btnMatch.interactable = true;
		}
		else if (curBtnTabIndex == 1) {
			btnMatch.interactable = selectedFriendInfo != null;
		}
	}
	
	private void RefreshOtherPlayerInfoRender() {
		// 恢复到没选中状态
		if (curBtnTabIndex == 0) {
			// 随机匹配
			RenderPlayerInfo(2, int.MinValue, "", "", false);
		}
		else if (curBtnTabIndex == 1) {
			// 好友PK
			if (selectedFriendInfo != null) {
				// 显示选中的玩家
				RenderPlayerInfo(2, selectedFriendInfo.avatarID, selectedFriendInfo.avatarUrl, selectedFriendInfo.nickname, true);
			}
			else {
				// 显示等待匹配
				RenderPlayerInfo(2, int.MinValue, "", "", false);
			}
		}
	}

	/// <summary>
	/// playerID picks the Player1 or Player2 node under boxRightObj. When active is false, the name
	/// shows the localized wait-to-join text and the avatar node is hidden, though the avatar image
	/// is still set from the given id and url.
	/// </summary>
	private void RenderPlayerInfo(int playerID, int avatarID, string avatarUrl, string nickname, bool active) {
		var nameText = boxRightObj.transform.Find($"Player{playerID}/NameBox").GetComponentInChildren<Text>();

		var nicknameActive = active ? nickname : TextAutoLanguage2.GetTextByKey("pk-match_wait-to-join");

		TextEllipsis.SetTextWithEllipsis(nameText, nicknameActive);

		var avatarRoot = boxRightObj.transform.Find($"Player{playerID}/MatchHeadBG/Avatar");
		avatarRoot.gameObject.SetActive(active);

		var headIcon = avatarRoot.Find("Sprite").GetComponent<Image>();

		RoleMgr.SetAvatarToImage(headIcon, avatarID, avatarUrl);
	}

	public void Back() {
		AudioMgr.ins.PlayBtn();
		ViewManager<ViewMgr>.Instance.DestroyView<PKMatchView>();
	}

	#region FriendSelectView

	private void InitFriendSelectView() {
		friendSelectView = transform.Find("FriendSelectView").gameObject;
		friendSelectView.SetActive(false);

		GetFriendSelectItemPrefab().SetActive(false);
	}

	private Transform GetFriendSelectItemParent() => friendSelectView.transform.Find("FrameBox/ScrollView/Viewport/Content");
	private GameObject GetFriendSelectItemPrefab() => GetFriendSelectItemParent().Find("Item").gameObject;

	private void EnterFriendSelectView() {
		friendSelectView.SetActive(true);

		// 清理列表
		for (int i = 1; i < GetFriendSelectItemParent().childCount; i++) {
			// Keeps child 0, the hidden Item template, and destroys the rest. Destroy takes effect
			// at the end of the frame, so childCount stays fixed while this loop runs.
			Destroy(GetFriendSelectItemParent().GetChild(i).gameObject);
		}


		Action<JArray> callback = delegate(JArray list)

		{
			// An empty list leaves the picker with no entries.
			if (list.Count > 0) {
				foreach (var item in list) {
					var friendID = item.Value<int>("friendID");

					var avatarID = item.Value<int>("avatarID");
					var avatarUrl = item.Value<string>("avatarUrl");

					var nickname = item.Value<string>("nickname");

					var online = item.Value<bool>("online");

					var offlineTime = item.Value<long>("offlineTime");

					var itemObj = Instantiate(GetFriendSelectItemPrefab(), GetFriendSelectItemParent());
					itemObj.SetActive(true);
					// Each entry is named after the friend's ID.
					itemObj.name = friendID.ToString();

					var headIcon = itemObj.transform.Find("Avatar/Sprite").GetComponent<Image>();

					RoleMgr.SetAvatarToImage(headIcon, avatarID, avatarUrl);

					var name = itemObj.transform.Find("Name").GetComponent<Text>();
					name.text = nickname;

					var point = itemObj.transform.Find("Point").GetComponent<Image>();
					point.color = online ? Color.green : Color.red;

					var onlineTip = itemObj.transform.Find("OnlineTip").GetComponent<Text>();
					onlineTip.text = TimeUtil.GetOfflineTimeStr(offlineTime, online);
					onlineTip.color = online ? Color.green : Color.gray;

					var btnPK = itemObj.transform.Find("BtnPK").GetComponent<Button>();
					btnPK.onClick.RemoveAllListeners();
					// Choosing a friend closes the picker, stores the pick, then unlocks the match
					// button and shows the friend in the player 2 slot.
					btnPK.onClick.AddListener(() => {
						btnEvent_CloseFriendSelectView();

						selectedFriendInfo = new MatchPlayerInfo(friendID, avatarID, avatarUrl, nickname);

						RefreshBtnMatch();
						RefreshOtherPlayerInfoRender();
					});
					// The currently selected friend's PK button uses btnMatchTextures[0]; every
					// other entry uses btnMatchTextures[1].
					btnPK.GetComponent<Image>().sprite = selectedFriendInfo != null && friendID == selectedFriendInfo.playerID ? btnMatchTextures[0] : btnMatchTextures[1];
				}
			}
		};

		// Entries are built only when the server replies. The old entries were already removed, so
		// the list stays empty until then.
		UserPlayer.ins.call("friendComp.getMyFriends", null, callback);
	}

	public void btnEvent_CloseFriendSelectView() {
		AudioMgr.ins.PlayBtn();
		friendSelectView.SetActive(false);
	}

	#endregion
}
