/*
 * Checks the search and matching code: A* on a 4x4 grid with a wall, A* over StringMatchState
 * pairing names written in different naming styles, dynamic time warping of a record against a
 * track, and PairDistance over the tails of sequences.
 */
using Xunit;
using zaldarel;
using zaldarel.AI;

namespace ShotSimulator.Tests;

public class SearchTests
{
    /// <summary>4x4 grid, unit steps, a wall at x = 1 for y = 0..2.</summary>
    class Grid : DynamicProgramming.Problem<(int x, int y)>
    {
        public (int x, int y) GetStartState() => (0, 0);
        public bool IsGoalState((int x, int y) s) => s == (3, 0);
        /// <summary>
        /// Manhattan distance to the goal (3,0), which never exceeds the true cost when every step
        /// costs 1.
        /// </summary>
        public float GetHeuristic((int x, int y) s) => Math.Abs(3 - s.x) + Math.Abs(s.y);
        public Dictionary<(int x, int y), float> GetSuccessors((int x, int y) s)
            => new[] { (s.x + 1, s.y), (s.x - 1, s.y), (s.x, s.y + 1), (s.x, s.y - 1) }
                .Where(n => n.Item1 >= 0 && n.Item1 < 4 && n.Item2 >= 0 && n.Item2 < 4 && !(n.Item1 == 1 && n.Item2 < 3))
                .ToDictionary(n => n, n => 1f);
    }

    [Fact]
    public void AStarGoesAroundTheWall()
    {
        var path = new DynamicProgramming.AStar<(int x, int y)>(new Grid()).FindPath();
        // The only way past the wall is through row 3: up 3 to (0,3), across 3 to (3,3) and down 3
        // to (3,0). That is 9 steps and 10 cells, passing (1,3).
        Assert.Equal(10, path.Count);
        Assert.Equal((0, 0), path[0]);
        Assert.Equal((3, 0), path[^1]);
        Assert.Contains((1, 3), path);
        Assert.All(path.Zip(path.Skip(1)), p => Assert.Equal(1, Math.Abs(p.First.x - p.Second.x) + Math.Abs(p.First.y - p.Second.y)));
        // PathCost must report the same 9 steps.
        Assert.Equal(9, new Grid().PathCost());
    }

    [Fact]
    public void StringMatcherPairsNamesWrittenInOtherStyles()
    {
        var problem = new DynamicProgramming.StringMatchProblem(
            new List<string> { "PlayerName", "HighScore", "GameLevel" },
            new List<string> { "game_level", "player_name", "high_score" }, 0.3f);
        var path = new DynamicProgramming.AStarBase64<DynamicProgramming.StringMatchState>(problem).FindPath();
        // Each name is paired with its snake_case form, in the order of the first list. The whole
        // pairing is read from the last node of the path.
        Assert.Equal(new List<(string, string)> { ("PlayerName", "player_name"), ("HighScore", "high_score"), ("GameLevel", "game_level") },
            path[^1].GetState());
    }

    [Fact]
    public void DynamicTimeWarpingMatchesTheRecordAgainstTheEndOfTheTrack()
    {
        float D(float a, float b) => Math.Abs(a - b);
        // Back from (3,2): two single off-diagonal steps cost 1 each; the track's first point is never needed.
        Assert.Equal(2, TrajectorySimilarity.DynamicTimeWarping(new float[] { 9, 1, 2, 3 }, new float[] { 1, 2, 3 }, D));
        Assert.Equal(3, TrajectorySimilarity.DynamicTimeWarping(new float[] { 9, 1, 2, 3 }, new float[] { 3, 2, 1 }, D));
    }

    [Fact]
    public void PairDistanceComparesTheTails()
    {
        // The last three values of each, (3,4,5) against zeros, give squares 9, 16 and 25, which
        // sum to 50 and are averaged over 3.
        Assert.Equal(50 / 3.0, TrajectorySimilarity<double>.PairDistance(new double[] { 1, 2, 3, 4, 5 }, new double[] { 0, 0, 0 }, (a, b) => a - b), 10);
        var points = new[] { new double[] { 7, 7 }, new double[] { 0, 0 }, new double[] { 3, 4 } };
        // The last two points, (0,0) and (3,4), against zeros give squared distances 0 and 25,
        // averaged to 12.5.
        Assert.Equal(12.5, TrajectorySimilarity<double>.PairDistance(points, new[] { new double[] { 0, 0 }, new double[] { 0, 0 } }), 10);
    }
}
