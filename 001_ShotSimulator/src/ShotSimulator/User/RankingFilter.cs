/*
 * Filter struct combining five enums; its default value selects JudgeShot, Standard, NonTactical,
 * M9 and Week.
 */
namespace ShotSimulator.User
{
    public struct RankingFilter
    {
        public TrainTaskType trainTaskType;
        public DifficultyType difficultyType;
        public ModeType modeType;
        public FirearmDeviceType firearmDeviceType;
        public TimeFilterType timeFilterType;
    }
}
