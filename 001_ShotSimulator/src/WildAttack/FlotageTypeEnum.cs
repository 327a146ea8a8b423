/*
 * Two flotage types, Vertical (zero) and Fixed.
 */
namespace WildAttack
{
    public enum FlotageTypeEnum
    {
        Vertical,
        Fixed,
    }
}
