using System.Collections;
using System.Text.RegularExpressions;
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

    // The player reads the puzzle's gap (`show` prints it with the piece) and drags the handle that far.
    static void SolveJigsaw(PlayerRun run, int miss = 0)
    {
        run.Type($"drag Handle {Mathf.RoundToInt(Object.FindObjectOfType<VelnoVel.UI.ValidateJigsaw>().originalPosition.x) + miss} 0", "frames 90");
    }

    // The code that the server "sent" to the account.
    string Code(string account) => server.WaitForLine(Regex.Escape(account) + @".*(\d{6})$").Groups[1].Value;

    // The register form (mailed code behind the puzzle, picture code, agreement, then the profile page), then the
    // login form: Home opens and its business session is authed with the new profile. A wrong picture code is refused.
    [Fact]
    public void RegisterThroughTheFormThenLogIn()
    {
        using var run = new PlayerRun();
        run.Until(() => Player.Program.Find("LoginView/Register"));
        run.Type("click Register", "click Agree", "type registerInUser/GameObject/InputField ann@mail.example", "click Send");
        SolveJigsaw(run);
        run.Type("type registerInPhone/GameObject/InputField " + Code("ann@mail.example"), "type registerInPWD1/InputField secret1",
            "type registerInPWD2/InputField secret1", "click agreenment/toggle", "click btnNext");
        run.Until(() => Tips().Contains("验证码错误"));
        Assert.Contains(Color.black, ((Texture2D)Player.Program.Find("CodeImage").GetComponent<Image>().sprite.texture).GetPixels());
        run.Type("type registerInCaptcha/GameObject/InputField " + Object.FindObjectOfType<RegisterView>().captcha_Register_str, "click btnNext");
        run.Until(() => Player.Program.Find("btnSave"));
        run.Type("click BtnConfirm", "type registerInNickname/InputField Ann", "click btnSave");
        run.Until(() => Player.Program.Find("LoginView"));
        run.Type("click Login");
        run.Until(() => PlayerRun.Scene == "Home" && UserPlayer.ins != null && UserPlayer.ins.hasGetUserInfo);
        Assert.Equal(("Ann", "ann@mail.example"), (LoginMgr.myUserInfo.nickname, LoginMgr.myUserInfo.email));
        run.AssertNoErrors();
    }

    // Retrieve password (opened from Login) resets the password of the account named by its email; the new one logs
    // in. A drag that misses the gap sends no code: the puzzle stays until it fits.
    [Fact]
    public void ResetThePasswordByEmailThenLogInWithTheNewOne()
    {
        using var run = new PlayerRun();
        Request(cb => Singleton<LoginController>.Instance.Register2("bea@mail.example", "secret1", "bea@mail.example", "", cb));
        run.Until(() => Player.Program.Find("LoginView/RetrievePassword"));
        run.Type("click RetrievePassword", "type emailField bea@mail.example", "click BtnSend");
        SolveJigsaw(run, 20);
        Assert.NotNull(Object.FindObjectOfType<VelnoVel.UI.ValidateJigsawView>());
        SolveJigsaw(run);
        run.Type("type codeField " + Code("bea@mail.example"), "type newPwdField secret2", "type conPwdField secret2", "click BtnSubmit");
        run.Until(() => !Player.Program.Find("RetrievePasswordView(Clone)"));
        run.Type("type inputUsername bea@mail.example", "type inputPassword secret2", "click Login");
        run.Until(() => PlayerRun.Scene == "Home");
        run.AssertNoErrors();
    }

    // The profile's bind-email row (BoxUserSettings.OnClick_BindEmail) opens the bind view so and saves what it
    // verifies. A wrong code is refused and binds nothing; the mailed one binds the email on the server.
    [Fact]
    public void BindAnEmailToTheSignedInAccount()
    {
        using var run = new PlayerRun();
        run.SignIn("cal01");
        run.Type("click myAvatarSprite", "click BtnUserSettings", "click Email/BtnBind", "type InputRelateAccount cal@mail.example", "click BtnSend");
        SolveJigsaw(run);
        string code = Code("cal@mail.example");
        run.Type("type InputValidateCode " + (code == "123456" ? "654321" : "123456"), "click BtmSubmit");
        run.Until(() => Tips().Contains(TextAutoLanguage2.GetTextByKey("RelateValidateView-c0")));
        run.Type("frames 190", "type InputValidateCode " + code, "click BtmSubmit");
        run.Until(() => Player.Program.Find("Email/InputField").GetComponent<InputField>().text == "cal@mail.example");
        Assert.Contains("cal@mail.example", (string)Request(cb => Singleton<LoginController>.Instance.GetUserInfo(cb)).data);
        run.AssertNoErrors();
    }

    // The profile's delete button opens the modal; yes, then the puzzle, deletes the account on the server and goes back
    // to Login, where it no longer logs in.
    [Fact]
    public void DeleteTheAccountFromTheProfile()
    {
        using var run = new PlayerRun();
        run.SignIn("dan01");
        run.Type("click myAvatarSprite", "click BtnUserSettings", "click BtnDeleteAccount", "click BtnYes");
        SolveJigsaw(run);
        run.Until(() => PlayerRun.Scene == "Login" && Player.Program.Find("LoginView/Login"));
        Assert.False(LoginMgr.HasToken());
        run.Type("type inputUsername dan01", "type inputPassword secret1", "click Login");
        run.Until(() => Tips().Contains("该用户尚未注册"));
        run.AssertNoErrors();
    }

    [Fact]
    public void AWrongPasswordShowsTheErrorAndStaysOnLogin()
    {
        using var run = new PlayerRun();
        Register("archer02");
        run.Until(() => Player.Program.Find("LoginView/Login"));
        run.Type("click Login");
        Assert.Contains("请输入账号", Tips());
        run.Type("type inputUsername archer02", "type inputPassword secret2", "click Login");
        run.Until(() => Tips().Contains("密码错误"));
        run.Type("frames 5");
        Assert.Equal("Login", PlayerRun.Scene);
        Assert.False(LoginMgr.HasToken());
    }

    // With the server down, a login and a phone code request call back with the failure code, which the forms refuse.
    [Fact]
    public void RequestsWhileTheServerIsDownCallBackWithTheFailureCode()
    {
        using var run = new PlayerRun();
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Engine.NoServer);
        try
        {
            Assert.Equal(-9999, Request(cb => Singleton<LoginController>.Instance.LoginNormal("down01", "secret1", cb)).code);
            Assert.Equal(-9999, Request(cb => Singleton<PhoneValidateController>.Instance.SendPhoneValidateCode("13800000000", cb)).code);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        }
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
