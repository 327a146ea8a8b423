/*
 * Three difficulty levels, Standard, Advance and Professional; Standard is the zero default.
 */
namespace ShotSimulator
{
    public enum DifficultyType
    {
        Standard, Advance, Professional
    }
}
