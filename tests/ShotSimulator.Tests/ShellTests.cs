using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Player.Program;
using Object = UnityEngine.Object;

namespace ShotSimulator.Tests;

// The app shell: views by class, the back key, the settings (in the Player against the stand-in server) and the
// sound managers.
public class ShellTests : IClassFixture<GameServerFixture>
{
    // A new launch: the settings are read again from PlayerPrefs.
    static void Relaunch() => typeof(UserSettings).GetField("_ins", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

    // ViewMgr builds each view from its prefab under child "0" and keeps one per class; the back key closes
    // the view opened last; views marked don't-destroy outlive DestroyAllViewsExcludeDontDestroy (Home's exit).
    [Fact]
    public void ViewMgrShowsHidesAndResumesViewsByClassAndTheBackKeyClosesTheTopOne()
    {
        using var engine = new Engine();
        PersistenHandler.Init();
        AudioMgr.Init();
        SettingsView settings = ViewMgr.Instance.ShowView<SettingsView>();
        PKGameOptionView pk = ViewMgr.Instance.ShowView<PKGameOptionView>();
        Assert.Same(ViewMgr.Instance.transform.Find("0"), pk.transform.parent);
        Assert.True(pk.transform.GetSiblingIndex() > settings.transform.GetSiblingIndex());
        EngineHost.RunFrame();

        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFrame();
        EngineHost.RunFrame();
        Assert.True(pk == null);
        Assert.True(settings.gameObject.activeSelf);

        ViewMgr.Instance.HideView<SettingsView>();
        Assert.False(settings.gameObject.activeSelf);
        ViewMgr.Instance.ResumeView<SettingsView>();
        Assert.True(settings.gameObject.activeSelf);
        Assert.Same(settings, ViewMgr.Instance.ShowView<SettingsView>());

        ViewMgr.Instance.SetViewDontDestroy<SettingsView>(true);
        pk = ViewMgr.Instance.ShowView<PKGameOptionView>();
        ViewMgr.Instance.DestroyAllViewsExcludeDontDestroy();
        EngineHost.RunFrame();
        Assert.True(pk == null);
        Assert.True(settings != null);
        ViewMgr.Instance.SetViewDontDestroy<SettingsView>(false);
        ViewMgr.Instance.DestroyView<SettingsView>();
        EngineHost.RunFrame();
        Assert.True(settings == null);
    }

    // Settings (the top bar's icon) opens on the sound box: both switches turned off are saved, and shown off
    // again after a new launch.
    [Fact]
    public void TheSoundTurnedOffInSettingsStaysOffAtTheNextLaunch()
    {
        using var run = new PlayerRun();
        run.SignIn("sound01");
        run.Type("click IconSetUp", "click ItemBGM/Switcher", "click ItemEffect/Switcher");
        Assert.False(UserSettings.ins.openBGM || UserSettings.ins.openEffect);
        Sprite off = Find("ItemBGM/Switcher").GetComponent<Image>().sprite;
        Relaunch();
        run.Type("click BtnBack", "click IconSetUp");
        Assert.Equal(off, Find("ItemEffect/Switcher").GetComponent<Image>().sprite);
        Assert.False(UserSettings.ins.openBGM || UserSettings.ins.openEffect);
        run.Type("click ItemBGM/Switcher");
        Assert.NotEqual(off, Find("ItemBGM/Switcher").GetComponent<Image>().sprite);
        run.AssertNoErrors();
        Relaunch();
    }

    // Settings' language box switches both text tables at once, and the choice is the next launch's language.
    [Fact]
    public void TheLanguagePickedInSettingsSwitchesTheTextsAndIsKeptForTheNextLaunch()
    {
        using var run = new PlayerRun();
        try
        {
            run.SignIn("lang01");
            run.Type("click IconSetUp", "click BtnLanguage", "click Chinese");
            Assert.Equal("好友", Find("FrameBtnTop/Text").GetComponent<Text>().text);
            run.Type("click English");
            Assert.Equal(("Friends", LanguageEnum.English), (Find("FrameBtnTop/Text").GetComponent<Text>().text, TextAutoLanguage.GetLanguage()));
            Assert.NotNull(Find("English/IconCheck"));
            Assert.Null(Find("Chinese/IconCheck"));
            // A new launch starts with no language loaded, and reads the saved one.
            foreach ((string field, object value) in new[] { ("inited", (object)false), ("currentLanguageEnum", LanguageEnum.Chinese), ("languageDictionary", null) })
                typeof(TextAutoLanguage2).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
            Assert.Equal("Send", TextAutoLanguage2.GetTextByKey("common_send"));
            run.AssertNoErrors();
        }
        finally
        {
            TextAutoLanguage.ChangeLanguage(LanguageEnum.Chinese);
            TextAutoLanguage2.ChangeLanguage(LanguageEnum.Chinese);
            ImageAutoLanguage.ChangeLanguage(LanguageEnum.Chinese);
        }
    }

    // Sign-out asks first: no keeps Home, yes ends the session and goes back to Login without the kept token.
    [Fact]
    public void SigningOutAsksFirstThenGoesBackToLoginWithoutTheToken()
    {
        using var run = new PlayerRun();
        run.SignIn("out01");
        run.Type("click IconSetUp", "click BtnSignOut", "click ModalConfirmSignOut/BtnNo");
        Assert.Null(Find("ModalConfirmSignOut"));
        run.Type("click BtnSignOut", "click ModalConfirmSignOut/BtnYes");
        run.Until(() => PlayerRun.Scene == "Login" && Find("inputUsername"));
        Assert.False(LoginMgr.HasToken());
        Assert.Null(UserPlayer.ins);
        run.AssertNoErrors();
    }

    // A screen size typed in settings must lie within 1 to 120 inches: one outside is refused with a tip and not
    // saved, one inside is saved and shown with the advised distance.
    [Fact]
    public void AScreenSizeOutsideItsRangeIsRefusedAndOneInsideIsSaved()
    {
        using var run = new PlayerRun();
        run.SignIn("screen01");
        float size = UserSettings.ins.bowRotateConvert.screenSize;
        run.Type("click IconSetUp", "click BtnScreenDistance", "type inputSize 150");
        Assert.Contains("输入值不在常规范围内", AccountTests.Tips());
        Assert.Equal(size, UserSettings.ins.bowRotateConvert.screenSize);
        run.Type("type inputSize 55");
        Assert.Equal(55, UserSettings.ins.bowRotateConvert.screenSize);
        Assert.Equal(("55Inch", UserSettings.ins.bowRotateConvert.GetAdviseScreenDistance().ToString("#0.00") + "M"),
            (Find("screenSizeText").GetComponent<Text>().text, Find("distanceText").GetComponent<Text>().text));
        run.AssertNoErrors();
        Relaunch();
    }

    // Every effect that has stopped is dropped in the same frame, also the one after another dropped one.
    [Fact]
    public void SoundManagerDropsEveryStoppedEffectInOneFrame()
    {
        using var engine = new Engine();
        SoundManager sounds = SoundManager.GetInstance();
        sounds.InitManager();
        AudioSource a = sounds.PlaySoundEffect("Audios/a", false), b = sounds.PlaySoundEffect("Audios/b", false);
        AudioSource loop = sounds.PlaySoundEffect("Audios/c", true);
        a.Stop();
        b.Stop();
        EngineHost.RunFrame();
        Assert.Equal(new[] { loop }, GameObject.Find("SoundEffect").GetComponentsInChildren<AudioSource>());
    }

    // The account checks of the register and password forms.
    [Fact]
    public void EmailAndPhoneChecks()
    {
        Assert.True(ValidateHelper.IsEmail("player.one@mail.example"));
        Assert.False(ValidateHelper.IsEmail("player@mail"));
        Assert.False(ValidateHelper.IsEmail("player mail@x.example"));
        Assert.True(ValidateHelper.IsMobilePhone("13800138000"));
        Assert.False(ValidateHelper.IsMobilePhone("1380013800"));
        Assert.False(ValidateHelper.IsMobilePhone("23800138000"));
    }
}
