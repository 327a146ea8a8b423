/// <summary>
/// How a game is played: alone, two players on one device, or against a player online.
/// </summary>
public enum PKMatchType
{
    None = 0,
    LocalPK = 1,
    OnlinePK = 2
}
