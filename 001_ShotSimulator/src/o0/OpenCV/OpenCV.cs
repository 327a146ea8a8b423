// Only a using line (ScreenLocate.cs) names this namespace; it holds no types.
namespace o0.OpenCV { }
