/*
 * Three AI behavior states, None, Stand and Crouch; None is zero.
 */
namespace ShotSimulator.Target
{
    public enum AIBehaviorState
    {
        None,
        Stand,
        Crouch
    }
}
