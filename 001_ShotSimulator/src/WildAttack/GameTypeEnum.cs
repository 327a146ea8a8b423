/*
 * Two game types, SinglePlayer (zero) and LocalTwoPlayer.
 */
namespace WildAttack
{
    public enum GameTypeEnum
    {
        SinglePlayer,
        LocalTwoPlayer
    }
}
