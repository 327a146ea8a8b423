/*
 * Bit values FixedScreen 1 and FixedCrossHair 2; moreScreen is 3, equal to both combined.
 */
namespace WildAttack
{
    public enum ShootTypeEnum
    {
        FixedScreen = (1 << 0),
        FixedCrossHair = (1 << 1),
        moreScreen = 3
    }
}
