/*
 * Three health reduction triggers, None, OnHovering and OnClick; None is zero.
 */
namespace ShotSimulator.Target
{
    public enum ReduceHealthTriggerType
    {
        None, OnHovering, OnClick
    }
}
