using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace ShotSimulator.Tests;

// The app shell: views by class, the back key, the settings boxes and the sound managers.
public class ShellTests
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

    // Settings' sound box: a switch is saved in PlayerPrefs and shown again after a new launch.
    [Fact]
    public void SoundSwitchesAreSavedAndReadAgainAtTheNextLaunch()
    {
        using var engine = new Engine();
        Relaunch();
        AudioMgr.Init();
        var go = new GameObject("BoxSound");
        go.SetActive(false);
        Image bgm = Build.Child(Build.Child(Build.Child(go, "Layout"), "ItemBGM"), "Switcher").AddComponent<Image>();
        Image effect = Build.Child(Build.Child(go.transform.Find("Layout").gameObject, "ItemEffect"), "Switcher").AddComponent<Image>();
        BoxSound box = go.AddComponent<BoxSound>();
        Sprite on = Resources.Load<Sprite>("on"), off = Resources.Load<Sprite>("off");
        Build.Set(box, "spriteSwitchOn", on);
        Build.Set(box, "spriteSwitchOff", off);
        go.SetActive(true);
        Assert.Same(on, bgm.sprite);

        box.OnClick_SwitchBGM(bgm.transform);
        Relaunch();
        go.SetActive(false);
        go.SetActive(true);
        Assert.Same(off, bgm.sprite);
        Assert.Same(on, effect.sprite);
        Assert.False(UserSettings.ins.openBGM);
        Object.Destroy(go);
        Relaunch();
    }

    // Settings' language box switches both text tables at once and the choice is the next launch's language.
    [Fact]
    public void TheLanguagePickedInSettingsSwitchesTheTextsAndIsKeptForTheNextLaunch()
    {
        using var engine = new Engine();
        AudioMgr.Init();
        TextAutoLanguage.ChangeLanguage(LanguageEnum.Chinese);
        TextAutoLanguage2.ChangeLanguage(LanguageEnum.Chinese);
        var go = new GameObject("BoxLanguage", typeof(RectTransform));
        go.SetActive(false);
        GameObject rows = Build.Child(go, "Content");
        foreach (string row in new[] { "English", "Japan", "Chinese" })
        {
            GameObject item = Build.Child(rows, row, typeof(Image));
            Build.Child(item, "IconCheck");
            Build.Child(item, "TextB");
        }
        BoxLanguage box = go.AddComponent<BoxLanguage>();
        Build.Set(box, "layoutContent", rows.transform);
        go.SetActive(true);
        Text send = Build.Label(go, "Send", "common_send");
        Text login = Build.Child(go, "Login", typeof(Text)).AddComponent<TextAutoLanguage>().GetComponent<Text>();
        Build.Set(login.GetComponent<TextAutoLanguage>(), "textID", 33);
        EngineHost.RunFrame();
        Assert.Equal(("发送", "登录"), (send.text, login.text));
        Assert.True(rows.transform.Find("Chinese/IconCheck").gameObject.activeSelf);

        box.OnClick_LanguageItem(rows.transform.Find("English"));
        Assert.Equal(("Send", "Login"), (send.text, login.text));
        Assert.True(rows.transform.Find("English/IconCheck").gameObject.activeSelf);
        Assert.False(rows.transform.Find("Chinese/IconCheck").gameObject.activeSelf);
        // A new launch starts with no language loaded, and reads the saved one.
        foreach ((string field, object value) in new[] { ("inited", (object)false), ("currentLanguageEnum", LanguageEnum.Chinese), ("languageDictionary", null) })
            typeof(TextAutoLanguage2).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        Assert.Equal(LanguageEnum.English, TextAutoLanguage2.GetLanguage());
        Assert.Equal("Send", TextAutoLanguage2.GetTextByKey("common_send"));

        Object.Destroy(go);
        EngineHost.RunFrame();
        TextAutoLanguage.ChangeLanguage(LanguageEnum.Chinese);
        TextAutoLanguage2.ChangeLanguage(LanguageEnum.Chinese);
        ImageAutoLanguage.ChangeLanguage(LanguageEnum.Chinese);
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
