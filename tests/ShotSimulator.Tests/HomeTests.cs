using UnityEngine;
using UnityEngine.UI;
using VelnoVel;
using Xunit;
using static Player.Program;
using static ShotSimulator.Tests.AccountTests;

namespace ShotSimulator.Tests;

// Home's screens in the Player against the stand-in game server: the device-mode tabs, friends, the season
// ranking, the profile, the shop and the new-user guide. A second user is signed in on a business session of
// their own before the run's user signs in.
public class HomeTests : IClassFixture<GameServerFixture>, IDisposable
{
    readonly GameServerFixture server;

    public HomeTests(GameServerFixture server) => this.server = server;

    public void Dispose() => EndOpenSessions();

    static string Text(string path) => Find(path).GetComponent<Text>().text;

    internal static UserPlayer Other(string user)
    {
        Register(user);
        UserPlayer other = Session(Token(user));
        UserPlayer.ins = null;
        return other;
    }

    // The top bar's tabs switch Home between bow and gun: the carousel then offers that device's games.
    [Fact]
    public void TheTopBarSwitchesHomeBetweenBowAndGunGames()
    {
        using var run = new PlayerRun();
        run.SignIn("tabs01");
        run.Type("click Gun", "frames 1");
        Assert.Equal(DeviceMode.Gun, GlobalData.MyDeviceMode);
        Assert.NotNull(Find("scrollView/ShotSimulator"));
        Assert.Null(Find("scrollView/WolfHunt"));
        run.Type("click BaShou505", "frames 1");
        Assert.NotNull(Find("scrollView/WolfHunt"));
        run.AssertNoErrors();
    }

    // A first login asks for the location notice; once agreed, Home shows its language tip, closed by a click.
    [Fact]
    public void AFirstLoginShowsTheLanguageTip()
    {
        using var run = new PlayerRun();
        run.SignIn("tip01");
        run.Type("frames 1", "click BtnConfirm");
        run.Until(() => Find("HomeView_Tip(Clone)/Tip1"));
        Assert.Null(Find("HomeView_Tip(Clone)/Tip0"));
        run.Type("click HomeView_Tip(Clone)", "frames 1");
        Assert.Null(Find("HomeView_Tip(Clone)"));
        run.AssertNoErrors();
    }

    // Another player asks to be friends: the friend bar's dot shows only then; friends open on the request, which is
    // accepted; the friend is listed online and deleted after the confirm, on both sides.
    [Fact]
    public void AFriendRequestIsAcceptedListedAndTheFriendDeleted()
    {
        using var run = new PlayerRun();
        UserPlayer other = Other("pal02");
        int otherId = LoginMgr.myUserInfo.id;
        run.SignIn("pal01");
        Assert.Null(Find("friendBarTipBottom"));
        other.call("friendComp.requestAddFriend", LoginMgr.myUserInfo.id);
        run.Until(() => Find("friendBarTipBottom"));
        run.Type("click IconFriend");
        run.Until(() => Find($"BoxFriendRequest/ScrollView/Viewport/Content/{otherId}"));
        run.Type($"click {otherId}/BtnAgree", "click BtnFriendList");
        run.Until(() => Find($"BoxFriendList/ScrollView/Viewport/Content/{otherId}/OnlineTip/PointOnline"));
        Assert.Null(Find("friendBarTipBottom"));
        Assert.Equal("pal02", Text($"{otherId}/Name"));
        run.Type($"click {otherId}/BtnDelete", "click ModalConfirmDeleteFriend/BtnYes");
        run.Until(() => !Find($"BoxFriendList/ScrollView/Viewport/Content/{otherId}"));
        server.WaitForLine("friendComp.deleteMyFriend");
        Newtonsoft.Json.Linq.JArray friends = null;
        other.call("friendComp.getMyFriends", null, new Action<Newtonsoft.Json.Linq.JArray>(list => friends = list));
        run.Until(() => friends != null);
        Assert.Empty(friends);
        run.AssertNoErrors();
    }

    // Search by id lists the player with an add button; a second search within 3 s is refused.
    [Fact]
    public void SearchFindsAPlayerByIdAndRefusesASearchTooSoonAfter()
    {
        using var run = new PlayerRun();
        Other("pal04");
        int otherId = LoginMgr.myUserInfo.id;
        run.SignIn("pal03");
        run.Type("click IconFriend", "click BtnSearchPlayer", $"type SearchBox/InputField {otherId}", "click SearchBox/BtnSearch");
        run.Until(() => Find($"{otherId}/BtnAdd"));
        run.Type($"click {otherId}/BtnAdd", "click SearchBox/BtnSearch");
        Assert.False(Find($"{otherId}/BtnAdd").GetComponent<Button>().interactable);
        Assert.Contains("操作过于频繁", Tips());
        server.WaitForLine("friendComp.requestAddFriend");
        run.AssertNoErrors();
    }

    // Two players' game results (RankComp) make the month's ranking: rows by score with medals, mail-like names
    // masked, the season bar and the own row; the country list needs a region and says so.
    [Fact]
    public void TwoPlayersResultsAreRankedWithTheOwnRow()
    {
        using var run = new PlayerRun();
        UserPlayer other = Other("archer07");
        GlobalData.singlePlayerGameType = 13;
        UserPlayer.ins = other;
        Singleton<RankComp>.Instance.uploadSinglePlayerGameRes(80);
        UserPlayer.ins = null;
        server.WaitForLine("uploadSeasonSinglePlayerGameRes");
        run.SignIn("sharp.eye@mail.example");
        Singleton<RankComp>.Instance.uploadSinglePlayerGameRes(120);
        server.WaitForLine("uploadSeasonSinglePlayerGameRes");
        run.Type("click IconRank");
        const string rows = "BoxRankList/ScrollView/Viewport/Content";
        run.Until(() => Find(rows).transform.childCount == 3);
        Transform first = Find(rows).transform.GetChild(1), second = Find(rows).transform.GetChild(2);
        Assert.Equal(("sharp.***@mail.example", "120"), (first.Find("Name").GetComponent<Text>().text, first.Find("Score").GetComponent<Text>().text));
        Assert.True(first.Find("Rank1").gameObject.activeSelf);
        Assert.Equal(("archer07", "80"), (second.Find("Name").GetComponent<Text>().text, second.Find("Score").GetComponent<Text>().text));
        Assert.NotNull(Find("MyRankItem/Rank1"));
        DateTime now = DateTime.UtcNow;
        Assert.Equal($"{now:yyyy-MM} ({now:yyyy.M}.1~{now:yyyy.M}.{DateTime.DaysInMonth(now.Year, now.Month)})", Text("seasonBar"));
        run.Type("click BtnCountryRanking");
        Assert.Equal(1, Find(rows).transform.childCount);
        Assert.Contains("你尚未设置所属地区，无法查看该排行榜！", Tips());
        run.AssertNoErrors();
    }

    // The profile: a new nickname, the other gender and a picked avatar are saved over the business socket and come
    // back at the next login; Home shows the new name.
    [Fact]
    public void AProfileChangeIsSavedAndComesBackAtTheNextLogin()
    {
        using var run = new PlayerRun();
        run.SignIn("profile01");
        run.Type("click myAvatarSprite", "click BtnUserSettings", "type Nickname/InputField Robin", "click ItemBox/Gender",
            "click FixBox/Avatar", "click Grid/7", "click FrameBox/BtnClose");
        Assert.Equal("Robin", Text("HomeView/nickNameText"));
        Assert.Equal("Robin", Text("PanelLeft/UserTitle/Text"));
        for (int i = 0; i < 3; i++) server.WaitForLine("userComp.saveUserInfo");
        var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>((string)Request(cb => Singleton<LoginController>.Instance.GetUserInfo(cb)).data);
        Assert.Equal(("Robin", 2, 7), (saved.nickname, saved.gender, saved.avatarID));
        run.AssertNoErrors();
    }

    // The profile lists the play time the games reported, per game (the PK forms of a hunt count as the hunt), with
    // the game's name.
    [Fact]
    public void TheProfileListsPlayTimePerGame()
    {
        using var run = new PlayerRun();
        run.SignIn("archer09");
        foreach ((int gameType, int seconds) in new[] { (13, 3725), (3, 60), (10, 30) })
            UserPlayer.ins.call("UserGameAnalyseComp.uploadUserGameAnalyse", gameType, seconds, 5);
        run.Type("click myAvatarSprite");
        Transform rows = Find("BoxPersonalProfile/gameRecordContent").transform;
        run.Until(() => rows.childCount == 2);
        string Time(int h, int m, int s) => string.Format(TextAutoLanguage2.GetTextByKey("Personal_RecordTime2"), h, m, s);
        Assert.Equal((TextAutoLanguage2.GetTextByKey("LevelDuckHunter"), Time(1, 2, 5)), (rows.GetChild(0).Find("name/Label").GetComponent<Text>().text, rows.GetChild(0).Find("time/Text").GetComponent<Text>().text));
        Assert.Equal((TextAutoLanguage2.GetTextByKey("HareHunt"), Time(0, 1, 30)), (rows.GetChild(1).Find("name/Label").GetComponent<Text>().text, rows.GetChild(1).Find("time/Text").GetComponent<Text>().text));
        run.AssertNoErrors();
    }

    // The shop, opened from the top bar, lists its items; with no diamonds a purchase is refused: nothing reaches the
    // bag and the item stays for sale.
    [Fact]
    public void TheShopRefusesAPurchaseWithoutDiamonds()
    {
        using var run = new PlayerRun();
        run.SignIn("shop01");
        run.Type("click IconShop", "click Card(Clone)/BtnBuy", "click Bag");
        Assert.Null(Find("bagPanel/Content/Card(Clone)"));
        Assert.Empty(PropMgr.ins.ListForBag());
        run.Type("click Products");
        Assert.True(Find("Card(Clone)/BtnBuy").GetComponent<Button>().interactable);
        run.AssertNoErrors();
    }

    // The guide icon opens the tutorials; the new-user guide steps on by OK and by a tap, then is skipped, which marks
    // it done for this player.
    [Fact]
    public void TheNewUserGuideStepsOnAndIsSkipped()
    {
        using var run = new PlayerRun();
        run.SignIn("guide01");
        run.Type("click IconGuider", "click Item(Clone)/Btn", "frames 4");
        Assert.Equal(TextAutoLanguage2.GetTextByKey("new-user-guider_tip_投屏建议"), Text("frameTip/Text"));
        run.Type("click BtnOK", "frames 4", "click hollowOutMask", "frames 4");
        Assert.Equal(TextAutoLanguage2.GetTextByKey("new-user-guider_tip_连接设备"), Text("frameTip/Text"));
        run.Type("click BtnSkip", "frames 1");
        Assert.Null(Find("NewUserGuider(Clone)"));
        Assert.True(LoginMgr.myUserInfo.IsGuideFinish(0));
        run.AssertNoErrors();
    }
}
