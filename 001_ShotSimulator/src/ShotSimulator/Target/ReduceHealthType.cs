/*
 * Two health reduction types, Per and Time; Per is the zero default.
 */
namespace ShotSimulator.Target
{
    public enum ReduceHealthType
    {
        Per, Time
    }
}
