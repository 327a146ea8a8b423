/*
 * Runs the personal-centre screen. On Start it registers with the menu-back controller and fills
 * the left panel and profile box with the logged-in user's avatar, nickname and id. It then
 * requests per-game play time from the server and shows the profile box. Left-panel clicks
 * highlight one tab and swap between the profile and user-settings boxes. The play-time reply is
 * merged into one entry per score type and rendered as cloned record items with hours, minutes,
 * seconds, game name and icon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel;
using System;
using Newtonsoft.Json.Linq;
using JCEngineCore;

public class PersonalView : MonoBehaviour,MenuBackInterface
{
    [SerializeField] private Transform panelLeftContent;
    [SerializeField] private GameObject gameRecordItem;
    [SerializeField] private GameObject gameRecordContent;

    // Start is called before the first frame update
    void Start()
    {
        // Registration lets the back button reach OnMenuBack; OnDestroy removes it again so the
        // controller does not hold this view after it is destroyed.
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        RenderUserInfo();
        getPlayTimeByGameType();
        ShowBoxPersonalProfile(true);
    }
    private void OnDestroy()
    {
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
    }
    //实现返回行为，返回true表示拦截上一级界面自动关闭
    public bool OnMenuBack()
    {
        // Hides this view and returns true so the back handling stops here.
        ViewManager2.HideView("Home/PersonalView");
        return true;
    }

    public void OnClick_PanelLeftItem(Transform target)
    {
        // Walks every child of the left panel. The clicked one gets bold white text, the light
        // mask and the on icon, and every other one is reset to grey normal text with the off
        // icon.
        foreach(Transform item in panelLeftContent)
        {
            if(item == target)
            {
                item.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Bold;
                item.Find("Text").GetComponent<Text>().color = Color.white;

                // Read before the mask is activated, so clicking the already selected tab neither
                // plays the sound nor switches content.
                var selected = item.Find("LightMask").gameObject.activeSelf;
                item.Find("LightMask").gameObject.SetActive(true);
                item.Find("IconOn").GetComponent<Image>().enabled = true;
                item.Find("IconOn/IconOff").GetComponent<Image>().enabled = false;
                if (!selected)
                {
                    AudioMgr.ins.PlayBtn();
                    ShowBox(item.name);
                }
            }
            else
            {
                item.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Normal;
                item.Find("Text").GetComponent<Text>().color = Color.gray;
                item.Find("LightMask").gameObject.SetActive(false);
                item.Find("IconOn").GetComponent<Image>().enabled = false;
                item.Find("IconOn/IconOff").GetComponent<Image>().enabled = true;
            }
        }
    }

    private void ShowBox(string itemName)
    {
        // One box is shown when the name matches one of the two buttons; any other name hides
        // both.
        ShowBoxPersonalProfile(itemName == "BtnPersonalProfile");
        ShowBoxUserSettings(itemName == "BtnUserSettings");
    }
    private void ShowBoxPersonalProfile(bool show)
    {
        transform.Find("PanelContent/BoxPersonalProfile").gameObject.SetActive(show);
    }
    private void ShowBoxUserSettings(bool show)
    {
        transform.Find("PanelContent/BoxUserSettings").gameObject.SetActive(show);
    }
    public void ShowModalDeleteAccount(bool show)
    {
        transform.Find("ModalDeleteAccount").gameObject.SetActive(show);
    }
    public void NotifyUserInfoRefresh()
    {
        //刷新左边栏个人信息
        RenderUserInfo();
        //刷新大厅
        HomeView.ins.RenderNameOrGender();
        // Repaints the home view's name, gender and avatar so it matches the refreshed user data.
        HomeView.ins.RenderMyAvatarSprite();
    }
    private void RenderUserInfo()
    {
        var titleTransform = transform.Find("PanelLeft/UserTitle");
        var image = titleTransform.Find("Avatar/Sprite").GetComponent<Image>();
        // The sprite set here is read back below and passed to the profile box, so this call must
        // come first.
        RoleMgr.SetAvatarToImage(image, LoginMgr.myUserInfo.avatarID, LoginMgr.myUserInfo.avatarUrl);

        var textAutoLanguage2= titleTransform.Find("Text").gameObject.AddComponent<TextAutoLanguage2>();
        // The nickname is a format argument of the localized left-panel name text.
        textAutoLanguage2.textFormatArgs = new object[] { LoginMgr.myUserInfo.nickname };
        textAutoLanguage2.SetTextKey("Personal_LeftName");

        transform.Find("PanelContent/BoxPersonalProfile").GetComponent<BoxPersonalProfile>().setProfileUserInfo(image.sprite, LoginMgr.myUserInfo.nickname, LoginMgr.myUserInfo.id);
    }

    public void OnClick_DeleteAccount()
    {
        AudioMgr.ins.PlayBtn();
        ShowModalDeleteAccount(true);
    }
    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewManager2.HideView("Home/PersonalView");
    }
    //获取游戏统计数据并绑定
    private void getPlayTimeByGameType()
    {
        // Runs with the server's array of records, each read for gameType and totalDuration.
        Action<JArray> action = (JArray result) =>
        {
            List<PersonalPlayGameInfo> list = new List<PersonalPlayGameInfo>();
            foreach (JToken item in result)
            {
                string scoreType = "";
                int currentGameType = -1;
                int playTime = item.Value<int>("totalDuration");
                // Several raw game types share one score type: 1, 2 and 9 all become type 1, and
                // the three hunt groups work the same way. 13 to 15 map to themselves, and any
                // other value is dropped.
                switch (item.Value<int>("gameType"))
                {
                    case 1:
                    case 2:
                    case 9:
                        scoreType = ScoreType.OlynpicArchery;
                        currentGameType = 1;
                        break;
                    case 3:
                    case 6:
                    case 10:
                        scoreType = ScoreType.HareHunt;
                        currentGameType = 3;
                        break;
                    case 4:
                    case 7:
                    case 11:
                        scoreType = ScoreType.PheasuntHunt;
                        currentGameType = 4;
                        break;
                    case 5:
                    case 8:
                    case 12:
                        scoreType = ScoreType.WolfHunt;
                        currentGameType = 5;
                        break;
                    case 13:
                        scoreType = ScoreType.LevelDuckHunter;
                        currentGameType = 13;
                        break;
                    case 14:
                        scoreType = ScoreType.LevelWildAttack;
                        currentGameType = 14;
                        break;
                    case 15:
                        scoreType = ScoreType.FruitExpert;
                        currentGameType = 15;
                        break;

                }
                if (scoreType != "")
                {
                    // Stays true only when no existing entry has this score type; a match adds the
                    // duration to that entry instead.
                    bool hadScoreType = true;
                    foreach (PersonalPlayGameInfo item2 in list)
                    {
                        if (item2.scoreType == scoreType)
                        {
                            item2.playTime += playTime;
                            hadScoreType = false;
                        }
                    }
                    if (hadScoreType)
                    {
                        PersonalPlayGameInfo item2 = new PersonalPlayGameInfo();
                        item2.playTime = playTime;
                        item2.scoreType = scoreType;
                        item2.currentGameType = currentGameType;
                        list.Add(item2);
                    }

                }
            }
            foreach (PersonalPlayGameInfo item in list)
            {
                int currentGameType = item.currentGameType;
                if (currentGameType != -1)
                {
                    int playTime = item.playTime;
                    // Total seconds are split into hours, minutes and seconds: 3725 gives 1 h, 2
                    // min, 5 s.
                    int hour = playTime / 3600;
                    int minute = (playTime - hour * 3600) / 60;
                    // With a negative total, minutes and seconds are floored at zero.
                    if (minute < 0) {
                        minute = 0;
                    }
                    int second = playTime % 60;
                    if (second < 0)
                    {
                        second = 0;
                    }
                    // Each entry clones the record template under the content container and
                    // activates the clone.
                    GameObject gameRecordItem1 = Instantiate(gameRecordItem, gameRecordContent.transform);
                    gameRecordItem1.SetActive(true);
                    TextAutoLanguage2 autoLanguage2 = gameRecordItem1.transform.Find("time/Text").GetComponent<TextAutoLanguage2>();
                    autoLanguage2.textFormatArgs = new object[] { hour, minute, second };
                    autoLanguage2.SetTextKey("Personal_RecordTime2");
                    Transform trans = gameRecordItem1.transform.Find("name/Label");
                    Transform trans2 = gameRecordItem1.transform.Find("Icon/Sprite");
                    // Name text and icon come from the game info of the mapped type; the icon
                    // sprite covers the whole texture with a centre pivot.
                    GameInfo gameInfo = TextureMgr.ins.GetGameInfos(currentGameType);
                    trans.gameObject.AddComponent<TextAutoLanguage2>().SetTextKey(gameInfo.textId);
                    Sprite s = Sprite.Create(gameInfo.texture2D, new Rect(0, 0, gameInfo.texture2D.width, gameInfo.texture2D.height), new Vector2(0.5f, 0.5f));
                    trans2.GetComponent<Image>().sprite = s;

                }

            }
        };
        // The record list is filled by the callback above once this server call delivers its
        // array.
        UserPlayer.ins.call("UserGameAnalyseComp.getUserGamePlayTime", null, action);
    }

}
//个人项玩的游戏和玩的时间
public class PersonalPlayGameInfo
{
    //游戏类型
    public string scoreType;
    //播放时间
    public int playTime;
    //具体游戏类型
    public int currentGameType;
}
