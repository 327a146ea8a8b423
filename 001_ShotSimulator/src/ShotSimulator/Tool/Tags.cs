/*
 * Tag components, all deriving from BaseEnumTag. Each lets a GameObject carry one enum value, set
 * in the Inspector: a training task, mode, difficulty, firearm device or time filter.
 */
using ShotSimulator;

namespace ShotSimulator.Tool
{
    public class TrainTaskTypeEnumTag : BaseEnumTag
    {
        public TrainTaskType m_TrainTaskType;
    }

    public class ModeTypeEnumTag : BaseEnumTag
    {
        public ModeType m_ModeType;
    }


    public class DifficultyTypeEnumTag : BaseEnumTag
    {
        public DifficultyType m_DifficultyType;
    }
    public class DeviceTypeEnumTag : BaseEnumTag
    {
        public FirearmDeviceType m_DeviceType;
    }

    public class TimeTypeEnumTag : BaseEnumTag
    {
        public TimeFilterType m_TimeFilterType;
    }
}
