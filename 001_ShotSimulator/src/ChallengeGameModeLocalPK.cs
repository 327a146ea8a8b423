/// <summary>
/// A two-player hunt, local or online: whose turn it is, that turn's time left of its maximum,
/// and the per-player hit scores.
/// </summary>
public interface ChallengeGameModeLocalPK
{
    int GetCurrentPlayIndex();

    (float, float) GetSingleShootReadyTime();

    HunterGamePlayerScoreCounter getHunterGamePlayerScoreCounter();
}
