using System.Reflection;
using o0InfraredLocate.CALRAREX;
using o0InfraredLocate.UnityTool;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ShotSimulator.Tests;

// The infrared camera in the Player: the camera plays pictures made here (320×240, dark, with a bright spot or a lit
// screen), Home's debug panel (InfraredDemo) drives it, and ViewManager2's pages mark the screen by hand. The
// expiry check (UnityTimeChecker) stays in force: in a run where it clears the spots, no spot is reported.
public class InfraredTests : IClassFixture<GameServerFixture>, IDisposable
{
    const int W = 320, H = 240;
    readonly string camera = Directory.CreateTempSubdirectory("camera-").FullName;

    public void Dispose()
    {
        AccountTests.EndOpenSessions();
        Directory.Delete(camera, true);
    }

    // A camera picture: dark, and bright where lit(x, y) says (from the left-bottom, as Unity's rows).
    void Picture(string name, Func<int, int, bool> lit)
    {
        Texture2D picture = new Texture2D(W, H);
        picture.SetPixels(Enumerable.Range(0, W * H).Select(i => lit(i % W, i / W) ? Color.white : new Color(0.1f, 0.1f, 0.1f)).ToArray());
        File.WriteAllBytes(Path.Combine(camera, name + ".png"), picture.EncodeToPNG());
    }

    static Func<int, int, bool> Spot(int x, int y, int r = 2) => (px, py) => Math.Abs(px - x) <= r && Math.Abs(py - y) <= r;

    // A signed-in Player on Home whose camera plays the pictures made so far.
    PlayerRun Start(string user)
    {
        PlayerRun run = new PlayerRun(camera);
        run.SignIn(user);
        run.Until(() => ScreenLocate.Main != null && ScreenLocate.Main.ScreenIdentification != null);
        return run;
    }

    // Whether the expiry check lets spots through in this run (it goes by the date and the index it keeps).
    static bool CheckPasses()
    {
        object locate = typeof(ScreenLocate).GetField("infraredLocate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ScreenLocate.Main);
        return ((UnityTimeChecker)typeof(InfraredLocate).GetField("timeChecker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(locate)).IsActive();
    }

    static bool Near(Vector2 a, Vector2 b, float d) => (a - b).magnitude < d;

    // The screen corners as the game keeps them: left-bottom, right-bottom, left-top, right-top, 0..1 of the picture.
    static void AssertScreen(params Vector2[] corners)
    {
        Assert.Equal(4, ScreenLocate.quadUnityVectorList.Count);
        for (int i = 0; i < 4; i++) Assert.True(Near(corners[i], ScreenLocate.quadUnityVectorList[i], 0.01f), ScreenLocate.Main.PrintVector2List(ScreenLocate.quadUnityVectorList));
    }

    // A screen seen from below: its diagonals cross at (160, 140) of the picture.
    static readonly Vector2[] Marked = { new(60f / W, 40f / H), new(260f / W, 40f / H), new(100f / W, 200f / H), new(220f / W, 200f / H) };

    // Marks Marked's corners in the order the marker asks for them (top-left, top-right, bottom-right, bottom-left),
    // each by a double-click at its screen point, then a pause; the last corner is given.
    static void Mark(PlayerRun run, Vector2 last)
    {
        foreach (Vector2 corner in new[] { Marked[2], Marked[3], Marked[1], last })
        {
            run.Type($"mouse {corner.x * UnityEngine.Screen.width} {corner.y * UnityEngine.Screen.height}", "key Mouse0", "key Mouse0", "frames 20");
        }
    }

    // A signed-in Player whose camera sees a spot at (x, y), on Marked's screen marked by hand from the debug panel.
    PlayerRun StartOnMarkedScreen(string user, int x, int y)
    {
        Picture("frame", Spot(x, y));
        PlayerRun run = Start(user);
        run.Type("click mBtnSee", "click _btnScreenLocateManual", "frames 2");
        Mark(run, Marked[0]);
        run.Type("click completeButton", "frames 2");
        return run;
    }

    // Automatic locating paints the screen black, then white, and finds the screen in the difference of the two
    // pictures it takes. This camera cannot see the screen, so its pictures change by themselves: four dark, then
    // four with the screen lit. The pass takes its black picture 60 frames after it starts and its white one 60 later
    // (half a round of pictures on), so it starts just after the lit pictures come round: the black one is then dark.
    // The edge finder that auto-locating rests on: an edge bright on its left points at 180 degrees.
    [Fact]
    public void AnEdgeBrightOnItsLeftPointsAt180Degrees()
    {
        var picture = new zaldarel.Matrix((20, 20));
        for (int x = 0; x < 10; x++) for (int y = 0; y < 20; y++) picture[x, y] = 1;
        Assert.Equal(180f, zaldarel.Project.Extension.calrarexIdentifyEdgeGradientAny(picture, 7).direction[7, 7]);
    }

    [Fact]
    public void AutoLocatingFindsTheLitScreen()
    {
        // The screen: left of each side from (x[k], y[k]) to the next corner.
        int[] x = { 60, 260, 250, 70 }, y = { 40, 50, 190, 200 };
        bool Screen(int px, int py) => Enumerable.Range(0, 4).All(k => (x[(k + 1) % 4] - x[k]) * (py - y[k]) - (y[(k + 1) % 4] - y[k]) * (px - x[k]) >= 0);
        for (int i = 0; i < 8; i++)
        {
            Picture("frame" + i, (px, py) => i >= 4 && Screen(px, py));
        }
        using PlayerRun run = Start("infrared01");
        run.Type("click mBtnSee");
        bool Lit() => ((Texture2D)ScreenLocate.Main.getUVCTexture).GetPixels()[W / 2 + H / 2 * W].r > 0.5f;
        run.Until(() => !Lit());
        run.Until(Lit);
        run.Type("frames 2", "click _btnScreenLocateManualAuto", "frames 125");
        Assert.Equal("已识别到屏幕", ScreenLocate.Main.Info.text);
        AssertScreen(new(60f / W, 40f / H), new(260f / W, 50f / H), new(70f / W, 200f / H), new(250f / W, 190f / H));
        Assert.Equal(4, PlayerPrefs.GetString("ScreenLocateVectorList").Split(';').Length);
        Assert.StartsWith("左下(0.19, 0.17),右下(0.81, 0.21)", Player.Program.Find("_quadUnityVectorListText").GetComponent<Text>().text);
        // The panel exports the pass's six pictures.
        run.Type("click exportAllButton");
        Assert.Equal(6, Directory.GetFiles(Application.persistentDataPath, "*_Texture_*.png").Length);
        run.AssertNoErrors();
    }

    // A camera that never sees the screen change: the pass ends with the screen unrecognised and keeps none.
    [Fact]
    public void AutoLocatingWithAStillCameraLeavesTheScreenUnrecognised()
    {
        Picture("frame", (x, y) => false);
        using PlayerRun run = Start("infrared02");
        run.Type("click mBtnSee", "click _btnScreenLocateManualAuto", "frames 125");
        Assert.Equal("识别屏幕失败", ScreenLocate.Main.Info.text);
        Assert.False(ScreenLocate.Main.IsScreenLoateOK());
        Assert.Empty(ScreenLocate.quadUnityVectorList);
        Assert.StartsWith("[ScreenLocate] OnLocateScreenEnd  屏幕未识别", Assert.Single(run.Errors));
    }

    // The guide page that the device screen and Settings open leads to the positioning view, where a double-click
    // marks each corner the marker asks for; completing hands the screen over, stores it and returns to the guide.
    [Fact]
    public void MarkingTheCornersByHandLocatesTheScreen()
    {
        Picture("frame", (x, y) => false);
        using PlayerRun run = Start("infrared03");
        ViewManager2.ShowView(ViewManager2.Path_InfraredView);
        run.Type("frames 1", "click layout1/BtnNext", "click layout2/BtnScreenPositioning", "frames 2");
        Mark(run, Marked[0]);
        Assert.Equal(TextAutoLanguage2.GetTextByKey("TipMarkComplete"), Player.Program.Find("instructionText").GetComponent<Text>().text);
        run.Type("click completeButton", "frames 2");
        AssertScreen(Marked);
        Assert.True(ScreenLocate.Main.IsScreenLoateOK());
        Assert.Null(Player.Program.Find("PointMarker"));
        Assert.NotNull(Player.Program.Find("layout1/BtnNext"));
        run.AssertNoErrors();
    }

    static string LastTip()
    {
        Transform tips = GameObject.Find("PopupMgr").transform;
        return tips.GetChild(tips.childCount - 1).GetComponentInChildren<Text>().text;
    }

    // The marker completes nothing before the four corners, and takes back a fourth corner that makes the screen
    // concave; the corners marked before it stay.
    [Fact]
    public void MarkingRefusesAnIncompleteOrConcaveScreen()
    {
        Picture("frame", (x, y) => false);
        using PlayerRun run = Start("infrared04");
        run.Type("click mBtnSee", "click _btnScreenLocateManual", "frames 2", "click completeButton");
        Assert.Equal(TextAutoLanguage2.GetTextByKey("Incomplete"), LastTip());
        Mark(run, new Vector2(0.6f, 0.6f));
        Assert.Equal(TextAutoLanguage2.GetTextByKey("TipQuadError"), LastTip());
        Assert.Equal(3, Player.Program.Find("Bg").GetComponentsInChildren<Transform>().Count(t => t.name == "markerPrefab(Clone)"));
        run.Type("click completeButton");
        Assert.Equal(TextAutoLanguage2.GetTextByKey("Incomplete"), LastTip());
        Assert.False(ScreenLocate.Main.IsScreenLoateOK());
        run.AssertNoErrors();
    }

    // The spot reads as the screen's centre in the next frames, or, where the expiry check clears the spots, is not
    // reported.
    static void AssertCentreReported(PlayerRun run)
    {
        Vector2? point = null;
        InfraredDemo.infraredCameraHelper.OnPositionUpdate += (p, cameraLocation) => point = p;
        run.Type("frames 3");
        Assert.True(CheckPasses() ? Near(new Vector2(960, 540), point.Value, 1) : point == null, point.ToString());
    }

    // Quits the Player and starts it again on the same saved data: the kept login goes straight to Home.
    static void Restart(PlayerRun run)
    {
        run.Restart();
        run.Until(() => PlayerRun.Scene == "Home" && ScreenLocate.Main != null && ScreenLocate.Main.IsScreenLoateOK());
    }

    // The spot where the diagonals of the screen marked by hand cross is at the screen's centre; the debug panel's
    // crosshair shows it on the camera picture (in gun mode, where the bow's sensors do not aim). Where the expiry
    // check clears the spots, none is reported.
    [Fact]
    public void ASpotIsReportedAtItsScreenPoint()
    {
        using PlayerRun run = StartOnMarkedScreen("infrared05", 160, 140);
        run.Type("click Gun");
        AssertCentreReported(run);
        Assert.Equal(CheckPasses(), ScreenLocate.Main.infraredSpotBuffer[0].CameraLocation == new Vector2(160, 140));
        Assert.Equal(CheckPasses(), (bool)Player.Program.Find("cameraObj1/Crosshair0"));
        run.AssertNoErrors();
    }

    // Restarted on the same saved data (the kept login goes straight to Home): the screen marked by hand is read back
    // into the screen locating and the debug panel, and maps the spot as before.
    [Fact]
    public void ARestartRestoresTheScreen()
    {
        using PlayerRun run = StartOnMarkedScreen("infrared06", 160, 140);
        Restart(run);
        AssertScreen(Marked);
        run.Type("click mBtnSee", "frames 1");
        Assert.StartsWith("左下(0.19, 0.17),右下(0.81, 0.17)", Player.Program.Find("_quadUnityVectorListText").GetComponent<Text>().text);
        AssertCentreReported(run);
        run.AssertNoErrors();
    }

    // Aiming at the screen's centre with the spot elsewhere, the aim-centre button makes the same spot read as the
    // centre at once, and stores how far it is from the centre, so it reads so from the next start too. Where the
    // expiry check clears the spots, nothing is stored and nothing reported.
    [Fact]
    public void TheAimCentreCalibrationMakesTheSpotTheScreenCentre()
    {
        using PlayerRun run = StartOnMarkedScreen("infrared07", 200, 170);
        run.Type("click _infraredOffsetBtn1P");
        Assert.Equal(CheckPasses(), PlayerPrefs.HasKey("ic_screenUV_x") && PlayerPrefs.HasKey("ic_cameraLocation_x"));
        AssertCentreReported(run);
        Restart(run);
        AssertCentreReported(run);
        run.AssertNoErrors();
    }

    // The camera parameter panel that the adjust button opens holds the brightness slider made at start: moving it
    // brightens the pictures the screen locating takes, and is kept; its reset button puts it back.
    [Fact]
    public void TheBrightnessSliderBrightensTheCameraPictures()
    {
        Picture("frame", (x, y) => false);
        using PlayerRun run = Start("infrared08");
        float Level() => ((Texture2D)ScreenLocate.Main.getUVCTexture).GetPixels()[0].r;
        run.Type("click mBtnSee", "click _btnAdjusting", "set PU_BRIGHTNESS 0.5", "frames 1");
        Assert.Equal(0.6f, Level(), 0.01f);
        Assert.Equal("0.5", Player.Program.Find("PU_BRIGHTNESS/text").GetComponent<Text>().text);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("ic_pc_PU_BRIGHTNESS"));
        run.Type("click _cameraParameterPanel/Reset", "frames 1");
        Assert.Equal(0.1f, Level(), 0.01f);
        Assert.Equal(0f, PlayerPrefs.GetFloat("ic_pc_PU_BRIGHTNESS"));
        run.AssertNoErrors();
    }
}
