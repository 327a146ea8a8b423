/*
 * Twenty-four training metric kinds, Score through VisualMemory, valued 0 to 23 by position, so
 * inserting a member shifts the number of every later member wherever metrics are stored as
 * integers.
 */
namespace ShotSimulator.Train.Info
{
    public enum MetricsType
    {
        Score,
        ReactionTime,
        DeactionAccurancy,
        Target,
        Hits,
        Misses,
        MatchHit,
        MatchWait,
        KillTotal,
        Headshots,
        TimeToKill,
        FalseAlarms,
        DetctionTime,
        Kill_Sec,
        Precision,
        AverageTimeOnTarget,
        TrackingAccurancy,
        AverageTimeOffTarget,
        MaxTimeOnTarget,
        MaxTimeOffTarget,
        ShotsPerKill,
        ShotGrouping,
        ReloadTime,
        VisualMemory
    }
}
