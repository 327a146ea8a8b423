/*
 * Numbering starts at one, giving Barrel 1, Ice 2, Turret 3 and Balloon 4, so no member equals the
 * default zero.
 */
namespace WildAttack
{
    public enum StagePropertyType
    {
        Barrel = 1,
        Ice,
        Turret,
        Balloon
    }
}
