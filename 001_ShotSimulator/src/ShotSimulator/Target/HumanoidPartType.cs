/*
 * Two humanoid part types, Head and Body; Head is zero.
 */
namespace ShotSimulator.Target
{
    public enum HumanoidPartType
    {
        Head, Body
    }
}
