/*
 * Contract with a single ClearSingleton method.
 */
namespace WildAttack
{
    public interface ISingletonExpand
    {
        void ClearSingleton();
    }
}
