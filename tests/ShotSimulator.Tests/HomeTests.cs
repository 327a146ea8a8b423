using UnityEngine;
using UnityEngine.UI;
using VelnoVel;
using Xunit;
using static ShotSimulator.Tests.AccountTests;
using Object = UnityEngine.Object;

namespace ShotSimulator.Tests;

// Home's server-backed screens against the stand-in game server: friends and the season ranking.
public class HomeTests : IClassFixture<GameServerFixture>, IDisposable
{
    readonly GameServerFixture server;

    public HomeTests(GameServerFixture server) => this.server = server;

    public void Dispose() => EndOpenSessions();

    static string Text(GameObject row, string part) => row.transform.Find(part).GetComponent<Text>().text;

    // The n-th row of the list (0 is the hidden template).
    static GameObject Ranked(Component list, int n)
    {
        Transform content = list.transform.Find("ScrollView/Viewport/Content");
        return n < content.childCount ? content.GetChild(n).gameObject : null;
    }

    // The top bar's tabs switch Home between bow and gun: the carousel then offers that device's games.
    [Fact]
    public void TheTopBarSwitchesHomeBetweenBowAndGunGames()
    {
        using var run = new PlayerRun();
        run.SignIn("tabs01");
        run.Type("click Gun", "frames 1");
        Assert.Equal(DeviceMode.Gun, GlobalData.MyDeviceMode);
        Assert.NotNull(Player.Program.Find("scrollView/ShotSimulator"));
        Assert.Null(Player.Program.Find("scrollView/WolfHunt"));
        run.Type("click BaShou505", "frames 1");
        Assert.NotNull(Player.Program.Find("scrollView/WolfHunt"));
        run.AssertNoErrors();
    }

    // Two players' game results (RankComp) make the month's ranking (RankingView's BoxRankList): rows by score
    // with medals, mail-like names masked, the season bar and the asking player's own row.
    [Fact]
    public void UploadedScoresMakeTheSeasonRankingWithMaskedMailNamesAndTheOwnRow()
    {
        using var engine = new Engine();
        AudioMgr.Init();
        Register("sharp.eye@mail.example");
        Register("archer07");
        UserPlayer a = Session(Token("sharp.eye@mail.example"));
        UserPlayer b = Session(Token("archer07"));
        GlobalData.singlePlayerGameType = 13;
        UserPlayer.ins = a;
        Singleton<RankComp>.Instance.uploadSinglePlayerGameRes(120);
        server.WaitForLine("uploadSeasonSinglePlayerGameRes");
        UserPlayer.ins = b;
        Singleton<RankComp>.Instance.uploadSinglePlayerGameRes(80);

        var view = new GameObject("RankingView", typeof(RectTransform));
        view.SetActive(false);
        GameObject tabs = Build.Child(view, "PanelLeft");
        foreach (string tab in new[] { "BtnGlobalRanking", "BtnCountryRanking" })
        {
            GameObject item = Build.Child(tabs, tab);
            Build.Child(item, "Text", typeof(Text));
            Build.Child(item, "LightMask").SetActive(tab == "BtnGlobalRanking");
        }
        Build.Set(view.AddComponent<RankingView>(), "panelLeftContent", tabs.transform);
        Build.Child(view, "Games").AddComponent<BoxRankGames>();
        BoxRankList list = ListBox<BoxRankList>("MyRankItem");
        list.seasonBar = Build.Child(list.gameObject, "Season", typeof(Text)).GetComponent<Text>();
        list.transform.SetParent(view.transform, false);
        list.gameObject.SetActive(true);
        view.SetActive(true);
        Until(() => Ranked(list, 1) != null);

        GameObject first = Ranked(list, 1), second = Ranked(list, 2), mine = list.transform.Find("MyRankItem").gameObject;
        Assert.Equal(("sharp.***@mail.example", "120"), (Text(first, "Name"), Text(first, "Score")));
        Assert.True(first.transform.Find("Rank1").gameObject.activeSelf);
        Assert.Equal(("archer07", "80"), (Text(second, "Name"), Text(second, "Score")));
        Assert.True(mine.activeSelf && mine.transform.Find("Rank2").gameObject.activeSelf);
        System.DateTime now = System.DateTime.UtcNow;
        Assert.Equal($"{now:yyyy-MM} ({now:yyyy.M}.1~{now:yyyy.M}.{System.DateTime.DaysInMonth(now.Year, now.Month)})", list.seasonBar.text);

        // The country list needs the player's region; without one it stays empty and says why.
        view.GetComponent<RankingView>().OnClick_PanelLeftItem(tabs.transform.Find("BtnCountryRanking"));
        EngineHost.RunFrame();
        Assert.Null(Ranked(list, 1));
        Assert.Contains("你尚未设置所属地区，无法查看该排行榜！", Tips());
        EndSessions(a, b);
        Object.Destroy(view);
    }

    // The Me page lists the play time the games reported, per game (the PK forms of a hunt count as the hunt),
    // with the game's name.
    [Fact]
    public void ThePersonalPageListsPlayTimePerGame()
    {
        using var engine = new Engine();
        Register("archer09");
        UserPlayer player = Session(Token("archer09"));
        foreach ((int gameType, int seconds) in new[] { (13, 3725), (3, 60), (10, 30) })
            player.call("UserGameAnalyseComp.uploadUserGameAnalyse", gameType, seconds, 5);
        EngineHost.RegisterScene("Personal", () =>
        {
            var page = new GameObject("PersonalView", typeof(RectTransform));
            GameScenes.Node(page.transform, "PanelLeft/UserTitle/Avatar/Sprite", typeof(Image));
            GameScenes.Node(page.transform, "PanelLeft/UserTitle/Text", typeof(Text));
            GameScenes.Node(page.transform, "PanelContent/BoxPersonalProfile", typeof(BoxPersonalProfile));
            GameScenes.Node(page.transform, "PanelContent/BoxUserSettings");
            page.AddComponent<PersonalView>();
        });
        EngineHost.LoadScene("Personal");
        Transform row = ((GameObject)Build.Get(Object.FindObjectOfType<PersonalView>(), "gameRecordItem")).transform;
        row.gameObject.SetActive(false);
        GameScenes.Node(row, "time/Text", typeof(Text), typeof(TextAutoLanguage2));
        GameScenes.Node(row, "name/Label", typeof(Text));
        GameScenes.Node(row, "Icon/Sprite", typeof(Image));
        Transform rows = ((GameObject)Build.Get(Object.FindObjectOfType<PersonalView>(), "gameRecordContent")).transform;
        Until(() => rows.childCount == 2);

        string Time(int h, int m, int s) => string.Format(TextAutoLanguage2.GetTextByKey("Personal_RecordTime2"), h, m, s);
        Assert.Equal((TextAutoLanguage2.GetTextByKey("LevelDuckHunter"), Time(1, 2, 5)), (Text(rows.GetChild(0).gameObject, "name/Label"), Text(rows.GetChild(0).gameObject, "time/Text")));
        Assert.Equal((TextAutoLanguage2.GetTextByKey("HareHunt"), Time(0, 1, 30)), (Text(rows.GetChild(1).gameObject, "name/Label"), Text(rows.GetChild(1).gameObject, "time/Text")));
        EndSessions(player);
    }

    // The list boxes of the social and ranking views: a Content with a hidden template row.
    static T ListBox<T>(params string[] rows) where T : Component
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        foreach (string row in rows.Prepend("ScrollView/Viewport/Content/Item"))
        {
            GameObject item = go;
            foreach (string part in row.Split('/')) item = Build.Child(item, part);
            Build.Child(Build.Child(item, "Avatar"), "Sprite", typeof(Image));
            foreach (string text in new[] { "Name", "Score", "Country", "RankNum", "OnlineTip" }) Build.Child(item, text, typeof(Text));
            Build.Child(item.transform.Find("OnlineTip").gameObject, "PointOnline");
            foreach (string name in new[] { "Rank1", "Rank2", "Rank3" }) Build.Child(item, name);
            foreach (string button in new[] { "BtnAdd", "BtnAgree", "BtnIgnore", "BtnDelete" }) Build.Child(item, button, typeof(Button));
        }
        return go.AddComponent<T>();
    }

    static GameObject Row(Component box, int id) => box.transform.Find("ScrollView/Viewport/Content/" + id)?.gameObject;

    // The social view's boxes: A finds B by id and asks; B is told, accepts, and A's friend list shows B online.
    [Fact]
    public void AFriendRequestFoundByIdIsAcceptedAndBothSeeTheFriend()
    {
        using var engine = new Engine();
        AudioMgr.Init();
        Register("archer04");
        Register("archer05");
        UserPlayer a = Session(Token("archer04"));
        int idA = LoginMgr.myUserInfo.id;
        UserPlayer b = Session(Token("archer05"));
        int idB = LoginMgr.myUserInfo.id;

        UserPlayer.ins = a;
        BoxSearchPlayer search = ListBox<BoxSearchPlayer>();
        Build.Child(Build.Child(search.gameObject, "SearchBox"), "InputField", typeof(InputField));
        search.gameObject.SetActive(true);
        EngineHost.TypeText(search.transform.Find("SearchBox/InputField").gameObject, idB.ToString());
        search.OnClick_SearchPlayer();
        Until(() => Row(search, idB) != null);
        Assert.Equal("archer05", Text(Row(search, idB), "Name"));
        EngineHost.ClickObject(Row(search, idB).transform.Find("BtnAdd").gameObject);
        Until(() => b.tempData.hasFriendRequest);
        Assert.Contains(TextAutoLanguage2.GetTextByKey("tip_friend-receive-request"), Tips());

        UserPlayer.ins = b;
        BoxFriendRequest requests = ListBox<BoxFriendRequest>();
        requests.gameObject.SetActive(true);
        Until(() => Row(requests, idA) != null);
        EngineHost.ClickObject(Row(requests, idA).transform.Find("BtnAgree").gameObject);
        Assert.False(b.tempData.hasFriendRequest);

        UserPlayer.ins = a;
        var friends = ListBox<ValsaNia.BoxFriendList>();
        server.WaitForLine("friendComp.decideAddFriend");
        friends.gameObject.SetActive(true);
        Until(() => Row(friends, idB) != null);
        Assert.True(Row(friends, idB).transform.Find("OnlineTip/PointOnline").gameObject.activeSelf);
        EndSessions(a, b);
        Object.Destroy(search.gameObject);
        Object.Destroy(requests.gameObject);
        Object.Destroy(friends.gameObject);
    }
}
