/*
 * Explicit values Low 0, Medium 1 and High 2 make numeric comparisons follow quality order.
 */
namespace UnityStandardAssets.Water
{
    public enum WaterQuality
    {
        High       = 2,
        Medium     = 1,
        Low        = 0,
    }
}
