/// <summary>
/// Adds the hurt points of every animal hit to the player whose turn it is. Online, the copy host
/// takes the whole array from the main host's logic data.
/// </summary>
public class HunterGamePlayerScoreCounter
{
    public int[] hitScores = new int[2];

    public HunterGamePlayerScoreCounter(ChallengeGameModeLocalPK gameMode)
    {
        // The event centre lives with the scene, so the handler goes with it.
        GameEventCenter.ins.onTargetAnimalHurt += (animal, hurt) =>
        {
            hitScores[gameMode.GetCurrentPlayIndex()] += hurt;
        };
    }
}
