/*
 * Three time filters, Week, Month and Year; Week is the zero default.
 */
namespace ShotSimulator
{
    public enum TimeFilterType
    {
        Week, Month, Year
    }
}
