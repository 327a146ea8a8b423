/*
 * Struct holding integer atk and cd values plus an atkAnim string.
 */
namespace WildAttack
{
    public struct WeaponData
    {
        public int atk;
        public int cd;
        public string atkAnim;
    }
}
