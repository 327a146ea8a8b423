/*
 * Two player slots, First (zero) and Second.
 */
namespace WildAttack
{
    public enum PlayerTypeEnum
    {
        First,
        Second
    }
}
