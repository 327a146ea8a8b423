/*
 * Two magazine states, Separation and ReLoad; Separation is zero.
 */
namespace ShotSimulator.Train.Info
{
    public enum MagazineState
    {
        Separation, ReLoad
    }
}
