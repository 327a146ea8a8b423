/*
 * Two mode types, NonTactical (the zero default) and Tactical.
 */
namespace ShotSimulator
{
    public enum ModeType
    {
        NonTactical, Tactical
    }
}
