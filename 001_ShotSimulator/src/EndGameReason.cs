/// <summary>
/// Why a FruitMaster game ended: the lives ran out or a bomb arrived, or the player left.
/// </summary>
public enum EndGameReason
{
    GameOver,
    UserExit
}
