using NativeMeasureSys;
using zaldarel.Geometry2D.Float;
using o0InfraredLocate.CALRAREX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 椭圆区域像素检测器
/// </summary>
public class PixelCheaker : MonoBehaviour, IPixelCheaker
{
    public Image Bordermage;
    public RectTransform BorderArea;
    private Vector2 ellipseRadius;

    /// <summary>
    /// 初始化计算椭圆半径
    /// </summary>
    public void Start()
    {
        // 计算椭圆半长轴和半短轴（椭圆方程标准形式：x²/a² + y²/b² = 1）
        ellipseRadius = BorderArea.localScale / 2;
    }

    /// <summary>
    /// 判断像素点是否在椭圆区域外
    /// </summary>
    /// <param name="pixelPosition">被检测的像素点坐标</param>
    /// <param name="imageSize">图像尺寸</param>
    /// <returns>true-区域外 false-区域内</returns>
    public bool OutArea2D(Vector2 pixelPosition, Vector2 imageSize)
    {
        // 将像素坐标归一化到[0,1]范围
        return OutArea2D(pixelPosition / imageSize);
    }

    /// <summary>
    /// 判断像素点是否在椭圆区域外
    /// </summary>
    /// <param name="pixelPosition">被检测的像素点坐标</param>
    /// <param name="imageSize">图像尺寸</param>
    /// <returns>true-区域外 false-区域内</returns>
    public bool OutArea2D(Vector pixelPosition, Vector imageSize)
    {
        return OutArea2D(new Vector2(pixelPosition.x / imageSize.x, pixelPosition.y / imageSize.y));
    }

    /// <summary>
    /// 判断归一化坐标点是否在椭圆区域外
    /// </summary>
    /// <param name="pixelUV">归一化到[0,1]范围的像素点坐标</param>
    /// <returns>true-区域外 false-区域内</returns>
    private bool OutArea2D(Vector2 pixelUV)
    {
        // 椭圆中心坐标（[0,1]空间的中心点）
        Vector2 center = new Vector2(0.5f, 0.5f);

        // 计算点与中心的偏移量并归一化
        float normalizedX = (pixelUV.x - center.x) / ellipseRadius.x;
        // Dividing by each half-axis turns the ellipse into a unit circle, e.g. uv (0.9, 0.5) with
        // radius 0.4 gives 1, which is on the edge and still inside.
        float normalizedY = (pixelUV.y - center.y) / ellipseRadius.y;

        // 椭圆方程判定：x²/a² + y²/b² > 1 视为区域外
        return (normalizedX * normalizedX + normalizedY * normalizedY) > 1;
    }

    public void ShowImage()
    {
        Bordermage.enabled = true;
    }

    public void HideImage()
    {
        Bordermage.enabled = false;
    }
}
