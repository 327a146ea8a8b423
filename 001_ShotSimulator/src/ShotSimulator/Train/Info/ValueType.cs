namespace ShotSimulator.Train.Info
{
    /// <summary>
    /// 指标值类型
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// Default is zero, so an unset value type means Default.
        /// </summary>
        Default, Percentage
    }
}
