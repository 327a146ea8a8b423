/*
 * Single motion type, Random, whose value is zero, so the default of this enum is Random.
 */
namespace ShotSimulator.Target
{
    public enum ShotTargetMotionType
    {
        Random
    }
}
