/*
 * Three motion types, None, Foreach and PingPong; None is zero.
 */
namespace ShotSimulator.Target
{
    public enum MotionType
    {
        None, Foreach, PingPong
    }
}
