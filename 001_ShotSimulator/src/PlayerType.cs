/// <summary>
/// The two players of the double modes; the values index per-player arrays.
/// </summary>
public enum PlayerType
{
    FirstPlayer = 0,
    SecondPlayer = 1,
}
