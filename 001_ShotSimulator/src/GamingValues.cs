using UnityEngine;

/// <summary>
/// FruitMaster's tuning, harder as the score grows: wave size and bomb and pomegranate odds (after
/// the five fixed opening waves) and fruit flight time; and the arc each fruit flies on.
/// </summary>
public static class GamingValues
{
    /// <summary>
    /// Height of the arc's middle above the straight line from the cannon to the target.
    /// </summary>
    private const float ArcHeight = 20f;

    /// <summary>
    /// One combo pomegranate may come per 200 points reached; this counts those given so far.
    /// </summary>
    private static int PomegranateSpawnedCount;

    public static void ResetPomegranateSpawnedCount()
    {
        PomegranateSpawnedCount = 0;
    }

    /// <summary>
    /// From 2 up to 2 + score / 100 fruits, at most 5.
    /// </summary>
    public static int GetSpawnNum(int score)
    {
        return Random.Range(2, Mathf.Min(3 + score / 100, 6));
    }

    /// <summary>
    /// 20%, one point of odds more per 10 points of score, at most 50%.
    /// </summary>
    public static bool DoesSpawnBomb(int score)
    {
        return Random.value < Mathf.Min(0.2f + score / 1000f, 0.5f);
    }

    public static bool DoesSpawnComboPomegranate(int score)
    {
        if (score / 200 > PomegranateSpawnedCount && Random.value < 0.5f)
        {
            PomegranateSpawnedCount++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Seconds a fruit takes from the cannon to the player: 4 at first, 0.05 less per wave and 0.2
    /// less per 100 points, never under 2.
    /// </summary>
    public static float GetFruitLifetime(int waves, int score)
    {
        return Mathf.Max(4f - waves * 0.05f - score / 500f, 2f);
    }

    /// <summary>
    /// Coefficients of y = a·z² + b·z + c through the spawn and target points, whose middle (in z)
    /// lies ArcHeight above the mean of their heights.
    /// </summary>
    public static void CalcTrajectoryEquationCoef(Vector3 spawn, Vector3 target, out float a, out float b, out float c)
    {
        float zMid = (spawn.z + target.z) * 0.5f;
        float halfSpan = (target.z - spawn.z) * 0.5f;
        // In u = z - zMid: y = A·u² + B·u + C with C the middle height.
        float A = -ArcHeight / (halfSpan * halfSpan);
        float B = (target.y - spawn.y) / (2 * halfSpan);
        float C = (spawn.y + target.y) * 0.5f + ArcHeight;
        a = A;
        b = B - 2 * A * zMid;
        c = A * zMid * zMid - B * zMid + C;
    }
}
