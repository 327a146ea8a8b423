/*
 * Shows leaderboards chosen by two rows of tabs: the LineV tabs set rankArea to the tab index, and
 * the LineH tabs set rankGameType to the tab index plus 9. Any tab change calls EnterRankListBox,
 * which clears the list, requires a country for non-global areas and asks the server for the
 * ranking plus the user's own entry. Each request captures the area and type it was made for, and
 * a reply is dropped if the selection has changed since then, so only the latest choice is drawn.
 * Which tab is selected is recorded only in the button sprites.
 */
using System;
using JCEngineCore;
using VelnoVel;
using UnityEngine;
using VelnoVel.Example;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using UnityEngine.UI;


public class RankView : ViewBase, MenuBackInterface {
	[SerializeField] private GameObject rankListBox;

	/// <summary>
	/// Game type sent to the server. Only 9 to 12 are produced, from the four LineH tabs.
	/// </summary>
	private int rankGameType = 9; // 9 10 11 12
	/// <summary>
	/// Set from the LineV tab index, so only 0 to 2 are produced here.
	/// </summary>
	private int rankArea; // 0全球 1大洲  2国家 3省份 4城市
	private Button[] btnTabs1 = new Button[4];
	private Button[] btnTabs = new Button[3];

	void Awake() {
		InitBtnTabs();
		InitBtnTabs1();

		InitRankListBox();
	}

	void Start() {
		PersistenHandler.ins?.menuBackCtr.views.Add(this);

		// Selecting the first area tab sends the first request, using the default game type 9.
		SetBtnTabSelected(btnTabs[0]);
	}

	void OnDestroy() {
		PersistenHandler.ins?.menuBackCtr.views.Remove(this);
	}

	public bool OnMenuBack() {
		ViewManager<ViewMgr>.Instance.DestroyView<RankView>();
		return true;
	}

	#region RankListBox

	private void InitRankListBox() {
		rankListBox.SetActive(false);

		GetRankListItemPrefab().SetActive(false);
	}

	private Transform GetRankListItemParent() => rankListBox.transform.Find("ScrollView/Viewport/Content");

	private GameObject GetRankListItemPrefab() => GetRankListItemParent().Find("Item").gameObject;

	private GameObject GetMyRankItem() => rankListBox.transform.Find("MyRankItem").gameObject;

	private void EnterRankListBox() {
		rankListBox.SetActive(true);

		GetMyRankItem().SetActive(false);
		ClearRankList();

		// Snapshots of the selection this request is for, compared in the callback against the
		// live fields.
		var rankArea_copy = rankArea;
		var rankGameType_copy = rankGameType;

		var country = LoginMgr.myUserInfo.country;
		var state = LoginMgr.myUserInfo.state;
		var city = LoginMgr.myUserInfo.city;

		// Any area other than global needs the user's country. Without it a tip is shown, and the
		// box stays open with an empty list and a hidden own-rank row.
		if (rankArea_copy != 0 && string.IsNullOrWhiteSpace(country)) {
			// 你尚未设置所属地区，无法查看该排行榜！
			PopupMgr.ins.ShowTip(
				TextAutoLanguage2.GetTextByCNKey("你尚未设置所属地区，无法查看该排行榜！")
			);
			return;
		}
		Action<JArray, JArray> callback = delegate(JArray rankList, JArray myRank)
		{
			if (rankArea_copy != rankArea || rankGameType_copy != rankGameType) {
				// 请求完成后，发现preferArea不一致，说明自身已经再次请求了另一个排行榜数据。此时直接抛弃这个请求得到的数据，因为不是玩家当前最新的选择。
				return;
			}


			// Cleared again so that two replies for the same selection, for example after
			// switching away and back, do not stack their rows.
			GetMyRankItem().SetActive(false);
			ClearRankList();

			foreach (var item in rankList) {
				var rankNum = item.Value<int>("rankNum");
				var userID = item.Value<int>("userID");
				var score = item.Value<int>("score");
				var avatarID = item.Value<int>("avatarID");
				var avatarUrl = item.Value<string>("avatarUrl");
				var nickname = item.Value<string>("nickname");
				var itemCountry = item.Value<string>("country");


				var itemObj = Instantiate(GetRankListItemPrefab(), GetRankListItemParent());
				itemObj.SetActive(true);

				// Ranks 1 to 3 show their medal objects and ranks 4 and above show the number
				// text. For example, rank 2 lights only Rank2, while a rank below 1 shows none of
				// them.
				itemObj.transform.Find("Rank1").gameObject.SetActive(rankNum == 1);
				itemObj.transform.Find("Rank2").gameObject.SetActive(rankNum == 2);
				itemObj.transform.Find("Rank3").gameObject.SetActive(rankNum == 3);

				itemObj.transform.Find("RankNum").gameObject.SetActive(rankNum >= 4);
				if (rankNum >= 4) {
					itemObj.transform.Find("RankNum").GetComponent<Text>().text = rankNum.ToString();
				}

				var headIcon = itemObj.transform.Find("Avatar/Sprite").GetComponent<Image>();

				RoleMgr.SetAvatarToImage(headIcon, avatarID, avatarUrl);

				itemObj.transform.Find("Name").GetComponent<Text>().text = RankNicknameMask.ForRankDisplay(nickname);
				itemObj.transform.Find("Score").GetComponent<Text>().text = score.ToString();

				// rankArea equals rankArea_copy here, because mismatched replies returned earlier.
				// Only the global list shows each row's country.
				if (rankArea == 0) {
					itemObj.transform.Find("Country").GetComponent<Text>().text = itemCountry;
				}
				else {
					// 避免好看，不需要冗余地显示国家了，设为空
					itemObj.transform.Find("Country").GetComponent<Text>().text = "";
				}
			}

			// Only index 0 of myRank is read. An empty array leaves MyRankItem hidden.
			if (myRank.Count > 0) {
				var item = myRank[0];
				var rankNum = item.Value<int>("rankNum");
				var userID = item.Value<int>("userID");
				var score = item.Value<int>("score");
				var avatarID = item.Value<int>("avatarID");
				var avatarUrl = item.Value<string>("avatarUrl");
				var nickname = item.Value<string>("nickname");
				var itemCountry = item.Value<string>("country");



				// Reuses the single MyRankItem object instead of instantiating one, so every
				// accepted reply overwrites its fields.
				var itemObj = GetMyRankItem();
				itemObj.SetActive(true);

				itemObj.transform.Find("Rank1").gameObject.SetActive(rankNum == 1);
				itemObj.transform.Find("Rank2").gameObject.SetActive(rankNum == 2);
				itemObj.transform.Find("Rank3").gameObject.SetActive(rankNum == 3);

				itemObj.transform.Find("RankNum").gameObject.SetActive(rankNum >= 4);
				if (rankNum >= 4) {
					itemObj.transform.Find("RankNum").GetComponent<Text>().text = rankNum.ToString();
				}

				var headIcon = itemObj.transform.Find("Avatar/Sprite").GetComponent<Image>();

				RoleMgr.SetAvatarToImage(headIcon, avatarID, avatarUrl);


				itemObj.transform.Find("Name").GetComponent<Text>().text = RankNicknameMask.ForRankDisplay(nickname);
				itemObj.transform.Find("Score").GetComponent<Text>().text = score.ToString();

				if (rankArea == 0) {
					itemObj.transform.Find("Country").GetComponent<Text>().text = itemCountry;
				}
				else {
					// 避免好看，不需要冗余地显示国家了，设为空
					itemObj.transform.Find("Country").GetComponent<Text>().text = "";
				}
			}
		};
		// Arguments are sent in the order area, game type, country, state, city. State and city
		// are sent even for global and country lists.
		UserPlayer.ins.call("rankComp.getRankList", new object[] { rankArea_copy, rankGameType_copy, country, state, city }, callback);
	}

	private void ClearRankList() {
		var parent = GetRankListItemParent();
		// Index 0 is the hidden Item template and is kept; later rows are destroyed, which takes
		// effect at the end of the frame.
		for (int i = 1; i < parent.childCount; i++) {
			Destroy(parent.GetChild(i).gameObject);
		}
	}

	#endregion

	private void InitBtnTabs1() {
		btnTabs1[0] = transform.Find("LineH/BtnTab0").GetComponent<Button>();
		btnTabs1[1] = transform.Find("LineH/BtnTab1").GetComponent<Button>();
		btnTabs1[2] = transform.Find("LineH/BtnTab2").GetComponent<Button>();
		btnTabs1[3] = transform.Find("LineH/BtnTab3").GetComponent<Button>();

		for (var i = 0; i < btnTabs1.Length; i++) {
			var btnTab = btnTabs1[i];

			btnTab.onClick.AddListener(() => {
				if (AudioMgr.ins) {
					AudioMgr.ins.PlayBtn();
				}

				if (!IsBtnTabSelected1(btnTab)) {
					// 未进入

					// 改变整体容器和按钮焦点的关联关系
					SetBtnTabSelected1(btnTab);
				}
			});
		}
	}

	/// <summary>
	/// A tab counts as selected when its sprite name matches btnTabTextures1[1], the selected-state
	/// sprite.
	/// </summary>
	private bool IsBtnTabSelected1(Button btn) =>
		btn.GetComponent<Image>().sprite.name.Equals(btnTabTextures1[1].name);

	[SerializeField] private Sprite[] btnTabTextures1;

	private void SetBtnTabSelected1(Button btn) {
		foreach (var btnTab in btnTabs1) {
			var image = btnTab.GetComponent<Image>();

			var isSelected = btnTab == btn;
			image.sprite = isSelected ? btnTabTextures1[1] : btnTabTextures1[0];
		}

		var btnIndex = Array.IndexOf(btnTabs1, btn);

		HandleBtnTabSelectedLogic1(btnIndex);
	}

	private void HandleBtnTabSelectedLogic1(int btnIndex) {
		// Tabs 0 to 3 map to game types 9 to 12; for example, the third tab gives 2 + 9 = 11.
		rankGameType = btnIndex + 9;
		EnterRankListBox();
	}

	private void InitBtnTabs() {
		btnTabs[0] = transform.Find("LineV/BtnTab0").GetComponent<Button>();
		btnTabs[1] = transform.Find("LineV/BtnTab1").GetComponent<Button>();
		btnTabs[2] = transform.Find("LineV/BtnTab2").GetComponent<Button>();

		for (var i = 0; i < btnTabs.Length; i++) {
			var btnTab = btnTabs[i];

			btnTab.onClick.AddListener(() => {
				if (AudioMgr.ins) {
					AudioMgr.ins.PlayBtn();
				}

				if (!IsBtnTabSelected(btnTab)) {
					// 未进入

					// 改变整体容器和按钮焦点的关联关系
					SetBtnTabSelected(btnTab);
				}
			});
		}
	}

	private bool IsBtnTabSelected(Button btn) => btn.GetComponent<Image>().sprite.name.Equals(btnTabTextures[1].name);

	[SerializeField] private Sprite[] btnTabTextures;

	private void SetBtnTabSelected(Button btn) {
		foreach (var btnTab in btnTabs) {
			var image = btnTab.GetComponent<Image>();

			// 设置纹理为对应状态下的纹理
			var isSelected = btnTab == btn;
			image.sprite = isSelected ? btnTabTextures[1] : btnTabTextures[0];
		}

		var btnIndex = Array.IndexOf(btnTabs, btn);

		HandleBtnTabSelectedLogic(btnIndex);
	}

	private void HandleBtnTabSelectedLogic(int btnIndex) {
		// The tab index is used directly as the area code, so the three LineV tabs give 0, 1 and
		// 2.
		rankArea = btnIndex;
		EnterRankListBox();
	}

	
	
	public void Back() {
		AudioMgr.ins.PlayBtn();

		ViewManager<ViewMgr>.Instance.DestroyView<RankView>();
	}
}
