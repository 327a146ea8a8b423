using System.Reflection;
using o0InfraredLocate.CALRAREX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using zaldarel.Geometry2D.Float;

namespace ShotSimulator.Tests;

public class InfraredTests : IDisposable
{
    const int W = 160, H = 120;
    readonly Engine engine = new Engine();
    readonly ScreenLocate locate, kept = ScreenLocate.Main;
    readonly List<Vector2> keptCorners = ScreenLocate.quadUnityVectorList;

    // The camera object as the scene has it: ScreenLocate on "WebCameraView", whose Background child holds
    // the quad that paints the screen black or white while the screen is located. A camera object that
    // Home's tests keep (DontDestroyOnLoad) steps aside meanwhile.
    public InfraredTests()
    {
        SetMain(null);
        var root = new GameObject("WebCameraView", typeof(RectTransform));
        locate = root.AddComponent<ScreenLocate>();
        locate.Info = root.AddComponent<Text>();
        var back = new GameObject("Background", typeof(RectTransform), typeof(RawImage));
        back.transform.SetParent(root.transform);
        locate.BackQuad = (RectTransform)new GameObject("Quad", typeof(RectTransform), typeof(RawImage)).transform;
        locate.BackQuad.SetParent(back.transform);
        locate.SetCameraSize(new Vector(W, H));
    }

    static void SetMain(ScreenLocate main) => typeof(ScreenLocate).GetProperty(nameof(ScreenLocate.Main)).SetValue(null, main);

    public void Dispose()
    {
        SetMain(kept);
        ScreenLocate.quadUnityVectorList = keptCorners;
        engine.Dispose();
    }

    static bool Near(Vector2 a, Vector2 b, float d = 0.01f) => (a - b).magnitude < d;

    [Fact]
    public void InfraredLocateFindsOneAndTwoSpots()
    {
        // The camera's area check: an ellipse over 0.8 of the picture.
        var area = new GameObject("PixelCheaker", typeof(RectTransform));
        area.transform.SetParent(locate.transform);
        var cheaker = area.AddComponent<PixelCheaker>();
        (cheaker.BorderArea = (RectTransform)area.transform).localScale = new Vector3(0.8f, 0.8f, 1);
        cheaker.Start();
        var infrared = new InfraredLocate(locate, new ScreenMap(locate));
        InfraredSpot.RefreshMinVerifyLength(new Vector(W, H));
        // The expiry check stays in force: this begins at the step that runs once it has passed.
        var step = typeof(InfraredLocate).GetMethod("LocateSpots", BindingFlags.NonPublic | BindingFlags.Instance);
        Vector2?[] Frame(float level, params (int x, int y, int r)[] spots)
        {
            var px = Enumerable.Repeat(new Color(0.1f, 0.1f, 0.1f), W * H).ToArray();
            foreach (var (x, y, r) in spots)
                for (int dy = -r; dy <= r; dy++)
                    for (int dx = -r; dx <= r; dx++) px[x + dx + (y + dy) * W] = new Color(level, level, level);
            step.Invoke(infrared, new object[] { px });
            return infrared.InfraredSpotBuffer.Select(s => s.CameraLocation).ToArray();
        }
        // One spot: the larger one, when bright enough.
        Assert.Equal(new Vector2?[] { null, null }, Frame(0.7f, (70, 80, 2)));
        infrared.SetBrightnessThreshold(0.6f);
        Assert.Equal(new Vector2?[] { new Vector2(70, 80), null }, Frame(1, (90, 40, 1), (70, 80, 2)));
        Assert.True(Near(new Vector2(70f / W, 80f / H), infrared.InfraredSpotBuffer[0].ScreenUV.Value));
        // Two spots: new ones fill the slots from the right; then each slot keeps following its spot,
        // even when the two have swapped sides.
        infrared.SetSinglePoint(false);
        Assert.Equal(new Vector2?[] { null, null }, Frame(1));
        Assert.Equal(new Vector2?[] { new Vector2(90, 40), new Vector2(70, 80) }, Frame(1, (90, 40, 1), (70, 80, 2)));
        Assert.Equal(new Vector2?[] { new Vector2(65, 45), new Vector2(85, 78) }, Frame(1, (65, 45, 1), (85, 78, 2)));
        // A spot outside the camera's area is no spot.
        Assert.Equal(new Vector2?[] { null, null }, Frame(1, (155, 60, 2)));
    }

    [Fact]
    public void ScreenMapMapsCameraPointsToScreen()
    {
        var screen = new ScreenMap(locate)
        {
            QuadInCamera = new QuadrilateralInCamera(new Vector(30, 20), new Vector(130, 25), new Vector(35, 100), new Vector(125, 95), new Vector(W, H))
        };
        // With a fixed height the screen is 1 high and as wide as the game view's aspect.
        var size = new Vector2((float)UnityEngine.Screen.width / UnityEngine.Screen.height, 1);
        Assert.True(Near(size, screen.UVSize));
        Assert.True(Near(Vector2.zero, screen.TransformToScreen(new Vector2(30, 20))));
        Assert.True(Near(new Vector2(size.x, 0), screen.TransformToScreen(new Vector2(130, 25))));
        Assert.True(Near(size, screen.TransformToScreen(new Vector2(125, 95))));
        Assert.True(Near(new Vector2(35, 100), screen.TransformToCamera(new Vector2(0, 1))));
        var spot = new InfraredSpot();
        spot.Set(new Vector2(125, 95) * 0.5f + new Vector2(30, 20) * 0.5f, screen);
        Assert.NotNull(spot.ScreenUV);
        spot.Set(new Vector2(10, 10), screen);
        Assert.Null(spot.ScreenUV);
        // The camera now sends frames of twice the size: the quad follows.
        locate.SetCameraSize(new Vector(2 * W, 2 * H));
        Assert.True(locate.RefreshCameraSize());
        Assert.True(Near(size, screen.TransformToScreen(new Vector2(250, 190))));
    }

    // A locating pass seen by a camera that finds the screen lit, where lit(pixel) says, while the screen
    // quad shows white; true when the pass ended.
    bool LocatingPass(zaldarel.Project.ScreenIdentification identification, Func<Vector2, bool> lit)
    {
        Texture2D Camera()
        {
            bool white = locate.BackQuad.parent.gameObject.activeSelf && locate.BackQuad.GetComponent<RawImage>().color == Color.white;
            var frame = new Texture2D(W, H);
            frame.SetPixels(Enumerable.Range(0, W * H).Select(i => white && lit(new Vector2(i % W, i / W)) ? new Color(0.9f, 0.9f, 0.9f) : new Color(0.1f, 0.1f, 0.1f)).ToArray());
            return frame;
        }
        bool ended = false;
        identification.OnLocateScreenEnd += () => ended = true;
        identification.LocateScreen(2, 2);
        while (identification.Update(Camera())) ;
        return ended;
    }

    void AssertQuad(QuadrilateralInCamera q, params Vector2[] corners)
    {
        for (int i = 0; i < 4; i++) Assert.True(Near(corners[i], new Vector2(q.Quad[i].x, q.Quad[i].y), 2), $"{i}: {q}");
    }

    [Fact]
    public void LocatingPassFindsScreenCornersFromBlackAndWhiteFrames()
    {
        var identification = new zaldarel.Project.ScreenIdentification(locate);
        Vector2[] corners = { new(30, 20), new(130, 25), new(35, 100), new(125, 95) };
        Vector2[] ring = { corners[0], corners[1], corners[3], corners[2] };
        Assert.True(LocatingPass(identification, p => Enumerable.Range(0, 4).All(i =>
        {
            Vector2 a = ring[i], b = ring[(i + 1) % 4];
            return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x) >= 0;
        })));
        AssertQuad(identification.Screen.QuadInCamera, corners);
        // The corners are kept for the next start.
        Assert.Equal(4, PlayerPrefs.GetString("ScreenLocateVectorList").Split(';').Length);
    }

    [Fact]
    public void LocatingPassFallsBackToManualScreen()
    {
        var identification = new zaldarel.Project.ScreenIdentification(locate);
        var manual = identification.QuadManual = new QuadrilateralInCamera(new Vector(5, 25), new Vector(155, 25), new Vector(5, 95), new Vector(155, 95), new Vector(W, H));
        // A camera that does not see the screen change keeps the manual screen.
        Assert.True(LocatingPass(identification, p => false));
        Assert.Same(manual, identification.Screen.QuadInCamera);
        // A screen wider than the picture: its top and bottom found go into the manual screen's sides.
        Assert.True(LocatingPass(identification, p => p.y >= 20 + p.x * 0.05f && p.y <= 100 - p.x * 0.03f));
        Assert.Null(identification.QuadAuto);
        Assert.Equal(new[] { true, false, true, false }, identification.LastQuadSemiAutoState);
        AssertQuad(identification.Screen.QuadInCamera, new(5, 20.25f), new(155, 27.75f), new(5, 99.85f), new(155, 95.35f));
    }

    [Fact]
    public void ManualScreenIsTakenStoredAndRestored()
    {
        locate.CrosshairInCamera = Enumerable.Range(0, 2).Select(_ => (RectTransform)new GameObject("Crosshair", typeof(RectTransform)).transform).ToList();
        locate.WebCamIsReady(new Texture2D(W, H));
        EngineHost.RunFrame();
        // The corners the user put on the camera picture: left-bottom, right-bottom, right-top, left-top.
        var points = new List<Vector2> { new(0.2f, 0.1f), new(0.8f, 0.15f), new(0.75f, 0.9f), new(0.25f, 0.85f) };
        var expected = new[] { points[0], points[1], points[3], points[2] }.Select(p => Vector2.Scale(p, new Vector2(W, H))).ToArray();
        locate.QuitScreenLocateManual(points);
        Assert.True(locate.SelectScreenAfterLocate(ScreenLocate.ScreenIdentificationTag.Manual));
        locate.UpdateQuadUnityVectorList();
        AssertQuad(locate.CurrentScreenQuad, expected);
        // The next start reads the stored corners back (InfraredCameraHelper.InitScreenLocateManual).
        locate.ScreenIdentification.ClearQuadCache();
        ScreenLocate.quadUnityVectorList = new List<Vector2>();
        Assert.True(ScreenLocate.GetScreenLocateVectorList());
        locate.QuadUnityVectorListToScreenQuad(ScreenLocate.quadUnityVectorList);
        AssertQuad(locate.CurrentScreenQuad, expected);
    }
}
