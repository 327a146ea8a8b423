using System.Collections;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelnoVel;
using Xunit;
using Object = UnityEngine.Object;

namespace ShotSimulator.Tests;

// The account jobs against the stand-in game server: register and log in from the Login scene, the business
// session's auth and reconnect, and the profile kept on the server.
public class AccountTests : IClassFixture<GameServerFixture>, IDisposable
{
    // The sessions a test opened; Dispose ends those a failed test left open.
    static readonly List<UserPlayer> s_Open = new List<UserPlayer>();

    public void Dispose() => EndOpenSessions();

    internal static void EndOpenSessions() => EndSessions(s_Open.ToArray());

    // Runs n frames, with a little real time for the server's answers.
    internal static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.RunFrame();
            Thread.Sleep(2);
        }
    }

    // Runs frames until done holds.
    internal static void Until(Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++) Frames(1);
        Assert.True(done());
    }

    // One LoginController request, as the forms start it.
    internal static RequestResult Request(Func<Action<RequestResult>, IEnumerator> call)
    {
        RequestResult result = null;
        CoroutineStarter.Start(call(r => result = r));
        Until(() => result != null);
        return result;
    }

    internal static string Register(string user) => Request(cb => Singleton<LoginController>.Instance.Register(user, "secret1", cb)).msg;

    internal static string Token(string user) => (string)Request(cb => Singleton<LoginController>.Instance.LoginNormal(user, "secret1", cb)).data;

    // A business session opened as Home opens it, with the token a login kept.
    internal static UserPlayer Session(string token)
    {
        PlayerPrefs.SetString("LoginToken", token);
        CommonConfig.businessServerWsURL = token.Split('&')[2];
        UserPlayer.ins = null;
        UserPlayer.ConnectServer();
        UserPlayer player = UserPlayer.ins;
        s_Open.Add(player);
        Until(() => player.loginAuthed && player.hasGetUserInfo);
        return player;
    }

    internal static void EndSessions(params UserPlayer[] players)
    {
        foreach (UserPlayer player in players.Where(s_Open.Remove).Where(p => p.channel != null)) player.Close();
        UserPlayer.ins = null;
        CommonConfig.businessServerWsURL = null;
    }

    internal static IEnumerable<string> Tips() => PopupMgr.ins.GetComponentsInChildren<Text>().Select(t => t.text);

    readonly GameServerFixture server;

    public AccountTests(GameServerFixture server) => this.server = server;

    static GameObject Find(string path) => GameObject.Find("Canvas").transform.Find(path).gameObject;

    static void Click(string path) => Assert.True(EngineHost.ClickObject(Find(path)));

    // The player drags the puzzle piece onto its gap.
    static void SolveJigsaw()
    {
        var view = Object.FindObjectOfType<VelnoVel.UI.ValidateJigsawView>();
        var piece = view.GetComponentInChildren<VelnoVel.UI.ValidateJigsaw>();
        var bar = view.GetComponentInChildren<VelnoVel.UI.ValidateJigsawDragBar>();
        float gap = piece.originalPosition.x / (((RectTransform)piece.transform).rect.width - piece.gapSize);
        var drag = new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(gap * (((RectTransform)bar.transform.parent).rect.width - ((RectTransform)bar.transform).rect.width), 0) };
        bar.OnBeginDrag(drag);
        bar.OnDrag(drag);
        bar.OnEndDrag(drag);
        Until(() => view == null);
    }

    // The register form (mailed code, puzzle, picture code, agreement, then the profile page), then the login
    // form: the token is kept, Home opens and its business session is authed with the new profile.
    [Fact]
    public void RegisterWithTheMailedCodeAndThePictureCodeThenLogInToHome()
    {
        using var engine = new Engine();
        Scenes.Register();
        EngineHost.Start("Login", typeof(Entry).Assembly);
        EngineHost.RunFrame();
        Click("LoginView/Register");
        Click("AgreementPopup/Agree");
        EngineHost.RunFrame();
        EngineHost.TypeText(Find("RegisterView/registerInUser/GameObject/InputField"), "ann@mail.example");
        Click("RegisterView/SendBtn");
        EngineHost.RunFrame();
        SolveJigsaw();
        string code = server.WaitForLine(@"ann@mail\.example.*(\d{6})$").Groups[1].Value;
        EngineHost.TypeText(Find("RegisterView/registerInPhone/GameObject/InputField"), code);
        EngineHost.TypeText(Find("RegisterView/registerInPWD1/InputField"), "secret1");
        EngineHost.TypeText(Find("RegisterView/registerInPWD2/InputField"), "secret1");
        Click("RegisterView/btnNext");
        Until(() => Tips().Contains("验证码错误"));

        var form = Find("RegisterView").GetComponent<RegisterView>();
        Image picture = Find("RegisterView/registerInCaptcha/GameObject/Mask/CodeImage").GetComponent<Image>();
        Assert.Matches("^[0-9]{4}$", form.captcha_Register_str);
        Assert.Contains(Color.black, ((Texture2D)picture.sprite.texture).GetPixels());
        EngineHost.TypeText(Find("RegisterView/registerInCaptcha/GameObject/InputField"), form.captcha_Register_str);
        Click("RegisterView/btnNext");
        Assert.Contains("请阅读并同意App协议", Tips());
        Click("RegisterView/agreenment/toggle");
        Click("RegisterView/btnNext");
        Until(() => Find("RegisterView/btnSave").activeSelf);
        EngineHost.TypeText(Find("RegisterView/registerInNickname/InputField"), "Ann");
        Click("RegisterView/btnSave");
        Until(() => Find("LoginView").activeSelf);

        Click("LoginView/Login");
        Until(() => SceneManager.GetActiveScene().name == "Home");
        string token = PlayerPrefs.GetString("LoginToken");
        Assert.Equal(token.Split('&')[2], CommonConfig.businessServerWsURL);
        UserPlayer player = UserPlayer.ins;
        s_Open.Add(player);
        Until(() => player.loginAuthed && player.hasGetUserInfo);
        Assert.Equal(("Ann", "ann@mail.example"), (LoginMgr.myUserInfo.nickname, LoginMgr.myUserInfo.email));
        EndSessions(player);
    }

    [Fact]
    public void AWrongPasswordShowsTheErrorAndStaysOnLogin()
    {
        using var engine = new Engine();
        Scenes.Register();
        EngineHost.Start("Login", typeof(Entry).Assembly);
        EngineHost.RunFrame();
        Click("LoginView/Login");
        Assert.Contains("请输入账号", Tips());
        Register("archer02");
        EngineHost.TypeText(Find("LoginView/inputUsername"), "archer02");
        EngineHost.TypeText(Find("LoginView/inputPassword"), "secret2");
        Click("LoginView/Login");
        Until(() => Tips().Contains("密码错误"));
        Frames(5);
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
        Assert.False(LoginMgr.HasToken());
    }

    // A bad token in Home: the server answers onAuthRes(false); the session ends, forgets the token and the
    // player is sent back to Login.
    [Fact]
    public void ARejectedTokenEndsTheSessionAndGoesBackToLogin()
    {
        using var engine = new Engine();
        Scenes.Register();
        Register("archer03");
        string[] token = Token("archer03").Split('&');
        PlayerPrefs.SetString("LoginToken", token[0] + "&forged&" + token[2]);
        CommonConfig.businessServerWsURL = token[2];
        EngineHost.LoadScene("Home");
        Until(() => SceneManager.GetActiveScene().name == "Login");
        Assert.Null(UserPlayer.ins);
        Assert.False(LoginMgr.HasToken());
        CommonConfig.businessServerWsURL = null;
    }

    // A dropped connection reconnects once by itself and authenticates again.
    [Fact]
    public void ADroppedSessionReconnectsOnceAndAuthsAgain()
    {
        using var engine = new Engine();
        Register("archer06");
        UserPlayer player = Session(Token("archer06"));
        int reloads = 0;
        Application.LogCallback count = (text, stack, type) => reloads += text == "UserPlayer onReload()" ? 1 : 0;
        Application.logMessageReceived += count;
        player.channel.close();
        Until(() => reloads == 1 && player.loginAuthed);
        Frames(60);
        Application.logMessageReceived -= count;
        Assert.Equal(1, reloads);
        EndSessions(player);
    }

    // The profile (here the gender and the finished first-run guide) is saved to the server and comes back at
    // the next login, so the guide's tip shows once per player.
    [Fact]
    public void TheSavedProfileComesBackAtTheNextLogin()
    {
        using var engine = new Engine();
        Register("archer08");
        string token = Token("archer08");
        UserPlayer player = Session(token);
        LoginMgr.myUserInfo.gender = 2;
        LoginMgr.myUserInfo.SaveGuideFinish(0);
        EngineHost.RunFrame();
        server.WaitForLine("userComp.saveUserInfo");
        EndSessions(player);
        LoginMgr.myUserInfo = new UserInfo();

        player = Session(token);
        Assert.Equal(2, LoginMgr.myUserInfo.gender);
        Assert.True(LoginMgr.myUserInfo.IsGuideFinish(0));
        Assert.False(LoginMgr.myUserInfo.IsGuideFinish(1));
        EndSessions(player);
    }
}
