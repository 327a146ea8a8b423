/*
 * Declares the aspect-ratio modes, a generic interface that exposes a point, and an interface for
 * testing whether a pixel position lies outside an image area.
 */
namespace o0InfraredLocate.CALRAREX
{
    public enum AspectRatioSetting
    {
        FixedAll = 0,
        FixedHeight = 1,
        FixedWidth = 2,
    }

    public interface IPixel<T>
    {
        T Point { get; }
    }

    public interface IPixelCheaker
    {
        bool OutArea2D(zaldarel.Geometry2D.Float.Vector pixelPosition, zaldarel.Geometry2D.Float.Vector imageSize);
    }
}
