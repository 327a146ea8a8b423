/*
 * Eighteen training task types, JudgeShot through HorizontalMotionTargetTrack, valued 0 to 17 by
 * position, so reordering members changes any stored numeric value.
 */
namespace ShotSimulator
{
    public enum TrainTaskType
    {
        JudgeShot,
        MemoryShot,
        GridShot,
        EnemyTideShot,
        ReactionShot,
        MozambiqueShot,
        MotionTargetShot,
        SixTargetsShot,
        PistolSniper,
        SpiderShot,
        HorizontalMotionShot,
        SmallTargetShot,
        ReloadShot,
        ObserveShot,
        ListenSoundShot,
        BallTrack,
        SwitchTargetTrack,
        HorizontalMotionTargetTrack,
    }

}
