/*
 * Three firearm device types, M9, M17 and M416, numbered 0 to 2.
 */
namespace ShotSimulator
{
    public enum FirearmDeviceType
    {
        M9, M17, M416
    }
}
